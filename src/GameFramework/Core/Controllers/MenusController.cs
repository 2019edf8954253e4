/*
 * Keeps one shared controller for UI menu scenes, reached through Instance, and a list that pairs
 * each registered GameMenu with its menu type. Menus join the list through
 * RegisterNewActiveMiniGameMenu and are looked up by type. RemoveMenu clears the first entry of a
 * type and unloads its scene, named UI_ plus the lower-cased type. On Awake the controller becomes
 * the shared instance, registers with AppController and finds the camera tagged MainCanvasCamera.
 */
using System.Collections;
using System.Collections.Generic;
using GameFramework.Menus;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace GameFramework.Core.Controllers
{
    public class MenusController : MonoBehaviour
    {
        [System.Serializable]
        public class ActiveMenus
        {
            public GameMenu menuController;
            public MenuType.Main menuType;
        }

        private static MenusController instance;

        public static MenusController Instance
        {
            get
            {
                // When none exists a new object is built; AddComponent runs the new component's
                // Awake at once, which sets instance, so the return below yields the new
                // controller.
                if (instance == null)
                {
                    GameObject go = new GameObject();
                    go.name = "Menus Controller";
                    go.AddComponent<MenusController>();
                    // Only a controller built here survives scene loads; one placed in a scene
                    // does not get DontDestroyOnLoad.
                    DontDestroyOnLoad(go);
                    return instance;
                }
                else
                {
                    return instance;
                }
            }
        }

        public Camera mainCanvasCamera;

        List<ActiveMenus> activeGameMenus = new List<ActiveMenus>();

        /// <summary>
        /// Only the first entry of the type is removed, and the break right after Remove ends the
        /// foreach before its enumerator can notice the changed list; an entry whose controller is
        /// null is dropped without an unload.
        /// </summary>
        public IEnumerator RemoveMenu(MenuType.Main menuToClear)
        {
            foreach (ActiveMenus m in activeGameMenus)
            {
                if (m.menuType == menuToClear)
                {
                    if (m.menuController != null)
                    {
                        m.menuController.Clear();
                        // Waits for the unload before removing the entry, so lookups still find
                        // the menu while its scene unloads.
                        yield return SceneManager.UnloadSceneAsync("UI_" + m.menuType.ToString().ToLower());
                    }

                    activeGameMenus.Remove(m);
                    break;
                }
            }

            yield return null;
        }

        public void CreateMenu(MenuType.Main reqdMenu)
        {
            // Clones the Resources prefab at prefabs/menus/UI_ plus the lower-cased type, without
            // adding anything to the active list; a missing prefab makes Resources.Load return
            // null and Instantiate throw.
            Instantiate(Resources.Load("prefabs/menus/UI_" + reqdMenu.ToString().ToLower()));
        }

        public Camera ReturnCanvasCamera()
        {
            return mainCanvasCamera;
        }

        private void Awake()
        {
            instance = this;
            RegisterWithGameController();
            GetMainCanvasCamera();
        }

        private void GetMainCanvasCamera()
        {
            // Throws NullReferenceException when no object carries the tag; a tagged object
            // without a Camera leaves the field null.
            mainCanvasCamera = GameObject.FindWithTag("MainCanvasCamera").GetComponent<Camera>();
        }

        private void GameExited()
        {
            // Clearing the static reference makes the next Instance access build a fresh
            // controller.
            instance = null;
            Destroy(this.gameObject);
        }

        private void RegisterWithGameController()
        {
            AppController.Instance.RegisterMenuController(this);
        }

        public bool IsMenuRequired(MenuType.Main menuType)
        {
            bool returnBool = false;
            for (int k = 0; k < activeGameMenus.Count; k++)
            {
                // Keeps scanning after a match, so the result only says whether any entry has the
                // type.
                if (activeGameMenus[k].menuType == menuType)
                {
                    returnBool = true;
                }
            }

            return returnBool;
        }

        public void RegisterCanvasCamera()
        {
        }

        public void RegisterNewActiveMiniGameMenu(GameMenu newMenu)
        {
            // There is no duplicate check: registering the same type twice adds two entries, and
            // lookups return the first.
            ActiveMenus mainMenuController = new ActiveMenus();
            mainMenuController.menuController = newMenu;
            mainMenuController.menuType = newMenu.menuType;
            activeGameMenus.Add(mainMenuController);
        }

        public List<ActiveMenus> ReturnAllMenus()
        {
            // Returns the live list, so callers see later changes and can alter it.
            return activeGameMenus;
        }

        public GameMenu ReturnExistingMenu(MenuType.Main menutype)
        {
            for (int k = 0; k < activeGameMenus.Count; k++)
            {
                if (activeGameMenus[k].menuType == menutype)
                {
                    return activeGameMenus[k].menuController;
                }
            }

            return null;
        }

        public void Clear()
        {
        }
    }
}
