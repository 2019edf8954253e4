/*
 * Colours one component on its own GameObject from the shared colour profile, picking the
 * component by assetType. Nothing is coloured automatically: a caller invokes SetColour. On first
 * use it loads the profile from Resources, and it looks up and caches the target component the
 * first time that kind is needed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework.UI.ColourProfiles
{
    public class UseColourProfile : MonoBehaviour
    {
        public enum AssetType
        {
            Image,
            SpriteRenderer,
            Text,
            TextMesh,
            CameraBackground,
            TextMeshProUGUI
        }

        /// <summary>
        /// Colour applied by the parameterless SetColour.
        /// </summary>
        public Colours.Name             colourToUse = Colours.Name.Turquoise;
        public AssetType                assetType;
        private ColourProfile           colours;
        private SpriteRenderer          spriteRenderer;
        private Text                    label_text;
        private TextMesh                textMesh;
        private Image                   img;
        private Camera                  cam;
        private TMPro.TextMeshProUGUI   tmp;

        public void Awake()
        {
        }

        public void Start()
        {
        }

        #region Enable/ Disable

        public void OnEnable()
        {
        }

        public void OnDisable()
        {
        }

        #endregion

        #region Updates
        void Update()
        {
        }

        private void LateUpdate()
        {
        }

        private void FixedUpdate()
        {
        }

        private void OnDestroy()
        {

        }
        #endregion

        public void SetColour ()
        {
            SetColour(colourToUse);
        }

        public void SetColour (Colours.Name colour) 
        {
            // The profile at Resources path data/ColourProfile is loaded once per component and
            // reused. A colour name missing from the profile comes back white.
            if (colours == null) 
            {
                Object t = Resources.Load("data/ColourProfile",typeof(ColourProfile));
                colours = t as ColourProfile;
            }

            Color c = colours.ReturnColor(colour);

            // The chosen assetType must match a component actually present on this GameObject,
            // since each case reads and fills only its own cached field.
            switch(assetType)
            {
            case AssetType.Image:
                if (img == null) 
                {
                    img = gameObject.GetComponent<Image>();
                }
                img.color = c;
                break;
            case AssetType.SpriteRenderer:
                if (spriteRenderer == null) 
                {
                    spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
                }
                spriteRenderer.color = c;
                break;
            case AssetType.Text:
                if (label_text == null) 
                {
                    label_text = gameObject.GetComponent<Text>();
                }
                label_text.color = c;
                break;
            case AssetType.TextMesh:
                if (textMesh == null)
                {
                    textMesh = gameObject.GetComponent<TextMesh>();
                }
                textMesh.color = c;
                break;
            case AssetType.CameraBackground:
                if (cam == null)
                {
                    // For a camera, the profile colour becomes its background clear colour.
                    cam = GetComponent<Camera>();
                }
                cam.backgroundColor = c;
                break;
            case AssetType.TextMeshProUGUI:
                if (tmp == null)
                {
                    tmp = GetComponent<TMPro.TextMeshProUGUI>();
                }
                tmp.color = c;
                break;
            }
        }
    }
}
