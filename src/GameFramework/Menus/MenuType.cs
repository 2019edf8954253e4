using UnityEngine;

namespace GameFramework.Menus {
	/// <summary>
	/// Specific menu types are used to determine if a MenuController can change 
	/// from one menu to another. For example: If a menu controller has a game menu and 
	/// main menu as part of itself, it can switch between these menus
	/// as long as the menus all share the same MenuType.Main type. Panels are 
	/// on a finer scale and allow switching from one panel to another within the 
	/// same menu. Only panels that have the same type can be changed between, again
	/// determined by the parent MenuController. MenuType is used to register and determine what 
	/// type of menu. 
	/// 
	/// Read any MenuPanel code to see how panels can be setup. 
	/// 
	/// An example of 'navigating to"' a panel type without having to setup any buttons or code
	/// is to use a MenuPanelNavigator gameObject. You can place this above a MenuPanel object,
	/// and upon startup it will automatically call GoToPanel() for the type you provide. This way
	/// menu navigation might even be able to be setup from design mode.
	/// 
	/// Extend either of these enum definitions to add in your own custom types if needed!
	/// 
	/// 
	/// </summary>
	public class MenuType {

		/// <summary>
		/// Main menu types. These can be used to determine what MenuController will accept
		/// as a registrant. You can also use this to determine what menu types can switch
		/// between each other, or will reject it if it makes no sense.
		/// </summary>
		public enum Main {
			/// <summary>
			/// None comes first and therefore is the default value of an unassigned Main field.
			/// </summary>
			None,
			MainMenu,
			Pause,
			OnBoarding,
			GameSetup,
			Settings,
			MainGame,
			Background,
			Home,
		};

		/// <summary>
		/// Panel types. These will be used by the MenuController to determine 
		/// which panels can move from one to another.
		/// </summary>
		public enum Panel {
			/// <summary>
			/// None comes first and therefore is the default value of an unassigned Panel field,
			/// including panelType on a freshly added panel.
			/// </summary>
			None,
			Default,
			MainMenu_Options,
			MainMenu_Settings,
            Home,
            Settings,
            Help,
            About,
			Scan,
			Finished,
			Read,
			HowToPlay,
			ChangeLanguage,
			Updating,
			PrivacyPanel,
            /// <summary>
            /// Adding new entries at the end keeps the numeric values of existing panel types,
            /// which serialized fields rely on.
            /// </summary>
            PrivacyPanelStart
		};

	}
}
