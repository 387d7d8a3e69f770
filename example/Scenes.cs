using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The scenes, built in code as the editor would have saved them: plain objects, blank art.
    /// Each Build* is registered with the host by Game.Boot in build-index order.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Set by the start's --mobile option; the game scene's GameManager takes it.
        /// </summary>
        public static bool Mobile;

        internal static GameObject Obj(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// A UI object (RectTransform) under parent, active or not.
        /// </summary>
        internal static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        internal static Text Label(string name, Transform parent, string text = "")
        {
            Text t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        /// <summary>
        /// A filled image; the screen print shows objects named *Fill with their fill amount.
        /// </summary>
        internal static Image Fill(string name, Transform parent)
        {
            Image img = Ui(name, parent).AddComponent<Image>();
            img.type = Image.Type.Filled;
            img.fillAmount = 1f;
            return img;
        }

        internal static Button Btn(string name, Transform parent, UnityAction onClick = null)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            Button b = go.AddComponent<Button>();
            if (onClick != null) b.onClick.AddListener(onClick);
            return b;
        }

        internal static GameObject Canvas(string name = "Canvas")
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.AddComponent<Canvas>();
            return go;
        }

        /// <summary>
        /// A world cube with a box collider, at pos with that size, on a layer and tag.
        /// </summary>
        internal static GameObject Block(string name, Vector3 pos, Vector3 size, int layer = 0, string tag = "Untagged", Transform parent = null)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
            go.name = name;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.position = pos;
            go.transform.localScale = size;
            go.layer = layer;
            go.tag = tag;
            return go;
        }

        public static void BuildMainMenu()
        {
            Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            GameObject canvas = Canvas();
            GameObject mainPanel = Ui("MainPanel", canvas.transform);
            GameObject settingsPanel = Ui("SettingsPanel", canvas.transform);
            Label("Title", mainPanel.transform, "Building, Crafting and Survival");
            Label("SettingsText", settingsPanel.transform, "Settings");
            var menu = Obj("MainMenuManager").AddComponent<MainMenuManager>();
            menu.MainPanel = mainPanel;
            menu.SettingsPanel = settingsPanel;
            menu.NewGameButton = Btn("NewGameButton", mainPanel.transform, menu.OnNewGame);
            menu.ContinueButton = Btn("ContinueButton", mainPanel.transform, menu.OnContinueGame);
            menu.OptionsButton = Btn("OptionsButton", mainPanel.transform, menu.OnOptions);
            menu.QuitButton = Btn("QuitButton", mainPanel.transform, menu.OnQuit);
            // The settings panel's own button leads back through the same toggle.
            Btn("BackButton", settingsPanel.transform, menu.OnOptions);
        }
    }
}
