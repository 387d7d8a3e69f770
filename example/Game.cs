using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BuildingCraftingAndSurvivalSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part: registers the scenes, runs frames and turns a person's command lines into
    /// input, then prints what a screenshot would show.
    /// </summary>
    public static class Game
    {
        public const float FramesPerSecond = 30f;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static bool sceneBuilt;

        /// <summary>
        /// Builds the scene list in build-index order and loads the named scene.
        /// </summary>
        public static void Boot(string scene, bool mobile = false)
        {
            Host.Reset();
            Scenes.Mobile = mobile;
            Host.RegisterScene("MainMenu", Built(Scenes.BuildMainMenu));
            Host.RegisterScene("EvmeniaSurvivalTutorialBase", Built(Scenes.BuildGame));
            Host.RegisterScene("Evmenia", Built(Scenes.BuildEvmenia));
            Host.LoadScene(scene);
            Frame();
        }

        static Action Built(Action build) => () => { build(); sceneBuilt = true; };

        // A scene that a frame loads gets its own first frame too, so that what follows sees it
        // as a player would, started.
        static void Frame()
        {
            do
            {
                sceneBuilt = false;
                Host.Frame(1f / FramesPerSecond);
            }
            while (sceneBuilt);
        }

        // Unity's event system logs a handler's exception and the game goes on; so does the start.
        static void Send(Action handler)
        {
            try { handler(); }
            catch (Exception e) { Console.Error.WriteLine(e); }
        }

        /// <summary>
        /// Runs one command line and returns what it prints.
        /// </summary>
        public static string Do(string line)
        {
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return "";
            string rest = line.Trim().Substring(a[0].Length).Trim();
            switch (a[0].ToLowerInvariant())
            {
                case "run":
                    for (int n = (int)Math.Round(F(a[1]) * FramesPerSecond); n > 0 && !Host.QuitRequested; n--) Frame();
                    return "";
                case "press":
                    HostInput.SetKey(Key(a[1]), true); Frame();
                    HostInput.SetKey(Key(a[1]), false); Frame();
                    return "";
                case "hold":
                    HostInput.SetKey(Key(a[1]), true); Frame();
                    return "";
                case "release":
                    HostInput.SetKey(Key(a[1]), false); Frame();
                    return "";
                case "click":
                    HostInput.SetMouseButton(Btn(a), true); Frame();
                    HostInput.SetMouseButton(Btn(a), false); Frame();
                    return "";
                case "mousedown":
                    HostInput.SetMouseButton(Btn(a), true); Frame();
                    return "";
                case "mouseup":
                    HostInput.SetMouseButton(Btn(a), false); Frame();
                    return "";
                case "mouse":
                    HostInput.MoveMouse(new Vector2(F(a[1]), F(a[2]))); Frame();
                    return "";
                case "scroll":
                    HostInput.Scroll(new Vector2(0f, F(a[1]))); Frame();
                    return "";
                case "button":
                    return ClickButton(rest);
                // OnGUI answers in the frame it draws, so a second frame draws what the answer changed.
                case "gui":
                    int buttons = GUI.Drawn.Count(d => d.StartsWith("button: "));
                    bool byPlace = rest.StartsWith("#") && int.TryParse(rest.Substring(1), out int k) && k < buttons;
                    if (!byPlace && !GUI.Drawn.Contains("button: " + rest)) return "no gui button on screen: " + rest;
                    GUI.HostClick(rest); Frame(); Frame();
                    return "";
                case "type":
                    GUI.HostType(rest); Frame(); Frame();
                    return "";
                case "slider":
                    if (!GUI.Drawn.Any(d => d.StartsWith($"slider[{a[1]}]"))) return "no gui slider on screen: " + a[1];
                    GUI.HostSlider(int.Parse(a[1], Inv), F(a[2])); Frame(); Frame();
                    return "";
                case "slot":
                    return ClickSlot(a[1], int.Parse(a[2], Inv), a.Length > 3 ? a[3] : "left");
                case "drag":
                    return Drag(a[1], int.Parse(a[2], Inv), a.Length > 4 ? a[3] : null, a.Length > 4 ? int.Parse(a[4], Inv) : -1);
                case "stick":
                    return Stick(a);
                case "screen":
                    return Screen();
                default:
                    return "unknown command: " + a[0];
            }
        }

        static float F(string s) => float.Parse(s, Inv);

        static KeyCode Key(string name)
        {
            if (name.Length == 1 && char.IsDigit(name[0])) name = "Alpha" + name;
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        static int Btn(string[] a) => a.Length < 2 || a[1] == "left" ? 0 : a[1] == "right" ? 1 : 2;

        static IEnumerable<T> Live<T>() where T : Component =>
            Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());

        /// <summary>
        /// Clicks an active, interactable UI button by its object name, as a tap or mouse click on
        /// it would.
        /// </summary>
        static string ClickButton(string name)
        {
            Button b = Live<Button>().FirstOrDefault(x => x.gameObject.name == name);
            if (b == null) return "no button on screen: " + name;
            if (!b.interactable) return "button is disabled: " + name;
            Send(b.onClick.Invoke);
            Frame();
            return "";
        }

        /// <summary>
        /// The slot objects of one panel, in order: inventory, hotbar, chest (the chest's own slots),
        /// chestinv (the player's slots in the chest panel), merchant, crafting.
        /// </summary>
        static List<GameObject> Slots(string panel)
        {
            UIManager ui = UIManager.Instance;
            var list = new List<GameObject>();
            if (ui == null) return list;
            Transform box = panel switch
            {
                "inventory" => ui.InventorySlotContainer,
                "hotbar" => ui.HotbarContainer,
                "chest" => ui.ChestStorageContainer,
                "chestinv" => ui.ChestPlayerInventoryContainer,
                "merchant" => ui.MerchantItemContainer,
                "crafting" => ui.CraftingSlotContainer,
                _ => null,
            };
            if (box == null || !box.gameObject.activeInHierarchy) return list;
            foreach (Transform child in box)
                if (child != null && child.gameObject.activeSelf) list.Add(child.gameObject);
            return list;
        }

        static PointerEventData Pointer(PointerEventData.InputButton button, int clicks, GameObject drag = null) =>
            new PointerEventData(null) { button = button, clickCount = clicks, position = HostInput.MousePosition, pointerDrag = drag };

        /// <summary>
        /// left, right or double click on slot i; a slot that holds a button (merchant, crafting)
        /// has that button clicked.
        /// </summary>
        static string ClickSlot(string panel, int i, string how)
        {
            List<GameObject> slots = Slots(panel);
            if (i < 0 || i >= slots.Count) return $"no slot {i} in {panel}";
            GameObject go = slots[i];
            Button inner = go.GetComponentInChildren<Button>();
            if (go.GetComponent<IPointerClickHandler>() == null && inner != null)
            {
                if (!inner.interactable) return "button is disabled";
                Send(inner.onClick.Invoke);
                Frame();
                return "";
            }
            var button = how == "right" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left;
            int clicks = how == "double" ? 2 : 1;
            for (int c = 1; c <= clicks; c++)
            {
                foreach (var h in go.GetComponents<IPointerClickHandler>()) Send(() => h.OnPointerClick(Pointer(button, c)));
                Frame();
            }
            return "";
        }

        /// <summary>
        /// Drags slot i of one panel onto slot j of another, or, without a target, out onto the
        /// world. The EventSystem's order: begin drag, drag, drop on the target, end drag.
        /// </summary>
        static string Drag(string panel, int i, string toPanel, int j)
        {
            List<GameObject> from = Slots(panel);
            if (i < 0 || i >= from.Count) return $"no slot {i} in {panel}";
            GameObject src = from[i];
            GameObject dst = null;
            if (toPanel != null)
            {
                List<GameObject> to = Slots(toPanel);
                if (j < 0 || j >= to.Count) return $"no slot {j} in {toPanel}";
                dst = to[j];
            }
            var data = Pointer(PointerEventData.InputButton.Left, 0, src);
            foreach (var h in src.GetComponents<IBeginDragHandler>()) Send(() => h.OnBeginDrag(data));
            foreach (var h in src.GetComponents<IDragHandler>()) Send(() => h.OnDrag(data));
            if (dst != null)
                foreach (var h in dst.GetComponents<IDropHandler>()) Send(() => h.OnDrop(data));
            foreach (var h in src.GetComponents<IEndDragHandler>()) Send(() => h.OnEndDrag(data));
            Frame();
            return "";
        }

        /// <summary>
        /// Touches the on-screen stick at (x, y) in -1..1 of its radius, or lifts the finger
        /// ("stick off").
        /// </summary>
        static string Stick(string[] a)
        {
            SimpleJoystick stick = Live<SimpleJoystick>().FirstOrDefault();
            if (stick == null) return "no stick on screen";
            Vector3 c = stick.transform.position;
            if (a[1] == "off")
            {
                stick.OnPointerUp(Pointer(PointerEventData.InputButton.Left, 0));
            }
            else
            {
                float r = stick.Radius;
                var data = Pointer(PointerEventData.InputButton.Left, 0);
                data.position = new Vector2(c.x + F(a[1]) * r, c.y + F(a[2]) * r);
                stick.OnPointerDown(data);
                stick.OnDrag(data);
            }
            Frame();
            return "";
        }

        /// <summary>
        /// What a screenshot would show: the open panels, the UI texts and bar fills by object
        /// name, what OnGUI drew, the cursor and the world objects in view.
        /// </summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            sb.Append($"== {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}  t={Time.time.ToString("0.0", Inv)}s");
            sb.AppendLine($"  cursor: {(Cursor.visible ? "visible" : "hidden")} {Cursor.lockState}");
            var panels = Host.Objects.Where(g => g.activeInHierarchy && g.GetComponent<RectTransform>() != null &&
                                                 (g.name.EndsWith("Panel") || g.name.EndsWith("HUD"))).Select(g => g.name);
            sb.AppendLine("panels: " + string.Join(", ", panels));
            // A slot shows as one line under the name its commands use, e.g. "inventory[5]: [Wood] 2".
            var slotOf = new Dictionary<GameObject, string>();
            foreach (string panel in new[] { "hotbar", "inventory", "chestinv", "chest", "merchant", "crafting" })
            {
                List<GameObject> slots = Slots(panel);
                for (int i = 0; i < slots.Count; i++) slotOf[slots[i]] = $"{panel}[{i}]";
            }
            foreach (GameObject g in Host.Objects.Where(g => g.activeInHierarchy))
            {
                if (slotOf.TryGetValue(g, out string slot))
                {
                    string shown = string.Join(" ", g.GetComponentsInChildren<Transform>().Select(c => SlotPart(c.gameObject)).Where(x => x != null));
                    if (shown.Length > 0) sb.AppendLine($"  {slot}: {shown}");
                    continue;
                }
                Transform up = g.transform.parent;
                while (up != null && !slotOf.ContainsKey(up.gameObject)) up = up.parent;
                string text = up == null ? Shown(g) : null;
                if (text != null) sb.AppendLine($"  {g.name}: {text}");
            }
            foreach (Button b in Live<Button>())
                sb.Append($"[{b.gameObject.name}{(b.interactable ? "" : " (off)")}] ");
            sb.AppendLine();
            if (GUI.Drawn.Count > 0)
            {
                // A label that several buttons share also shows each one's place, which `gui #k` clicks.
                var drawn = new List<string>();
                int k = 0;
                foreach (string d in GUI.Drawn)
                {
                    if (!d.StartsWith("button: ")) { drawn.Add(d); continue; }
                    drawn.Add(GUI.Drawn.Count(x => x == d) > 1 ? $"{d} (#{k})" : d);
                    k++;
                }
                sb.AppendLine("gui: " + string.Join(" / ", drawn));
            }
            sb.Append($"sky: ambient {C(RenderSettings.ambientLight)} exposure {RenderSettings.skybox.GetFloat("_Exposure").ToString("0.00", Inv)}; lights:");
            foreach (Light l in Live<Light>())
                if (l.enabled) sb.Append($" {l.gameObject.name} {l.intensity.ToString("0.00", Inv)}");
            foreach (ParticleSystem p in Live<ParticleSystem>())
                if (p.isPlaying) sb.Append($"; {p.gameObject.name} playing");
            sb.AppendLine();
            foreach (Animator an in Live<Animator>())
                if (an.runtimeAnimatorController != null)
                    sb.AppendLine($"animator {an.gameObject.name}: {an.runtimeAnimatorController.name} Speed {an.GetFloat("Speed").ToString("0.00", Inv)} Grounded {an.GetBool("Grounded")}" +
                        // The held poses a screenshot shows: the raised shield and the drawn bow.
                        (an.GetBool("Defend") ? " Defend" : "") + (an.GetBool("Aim") ? " Aim" : ""));
            Camera cam = Camera.main;
            if (cam != null)
            {
                Vector3 p = cam.transform.position, f = cam.transform.forward;
                sb.AppendLine($"camera at {V(p)} looking {V(f)}");
                var seen = Host.Objects
                    .Where(g => g.activeInHierarchy && g.GetComponent<RectTransform>() == null &&
                                (g.GetComponent<Renderer>() != null || g.GetComponent<Collider>() != null))
                    .Select(g => (g, d: Vector3.Distance(p, g.transform.position)))
                    .Where(x => x.d < 60f && Vector3.Dot(x.g.transform.position - p, f) > 0f)
                    .OrderBy(x => x.d).Take(30);
                foreach (var (g, d) in seen)
                {
                    sb.Append($"  {g.name} at {V(g.transform.position)}");
                    if (g.transform.lossyScale != Vector3.one) sb.Append($" size {V(g.transform.lossyScale)}");
                    Renderer r = g.GetComponent<Renderer>();
                    if (r != null && !r.enabled) sb.Append(" hidden");
                    else if (r != null && r.sharedMaterial != null && !string.IsNullOrEmpty(r.sharedMaterial.name) && !r.sharedMaterial.name.EndsWith("(Instance)")) sb.Append($" {r.sharedMaterial.name}");
                    if (r != null && r.sharedMaterial != null && r.sharedMaterial.color != Color.white) sb.Append($" {C(r.sharedMaterial.color)}");
                    sb.AppendLine();
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// What one UI object shows: its text, its bar's fill (objects named *Fill) or its icon.
        /// </summary>
        static string Shown(GameObject g)
        {
            if (!g.activeInHierarchy) return null;
            Text t = g.GetComponent<Text>();
            Image img = g.GetComponent<Image>();
            if (t != null && t.enabled && !string.IsNullOrEmpty(t.text)) return t.text.Replace("\n", " | ");
            if (img != null && img.enabled && g.name.EndsWith("Fill")) return img.fillAmount.ToString("0.00", Inv);
            if (img != null && img.enabled && img.sprite != null) return $"[{img.sprite.name}]";
            return null;
        }

        /// <summary>
        /// A slot's part, said as what it is: "x3" for an amount, "key 2", "price 5", "durability 0.50".
        /// </summary>
        static string SlotPart(GameObject g)
        {
            string shown = Shown(g);
            if (shown == null || shown.StartsWith("[") || shown.Equals(g.name, StringComparison.OrdinalIgnoreCase) ||
                g.name is "Title" or "Name" or "Ingredients" or "TradeText")
                return shown;
            return g.name == "Amount" ? "x" + shown : g.name.Replace("Fill", "").ToLowerInvariant() + " " + shown;
        }

        static string C(Color c) => string.Format(Inv, "rgb({0:0.00}, {1:0.00}, {2:0.00})", c.r, c.g, c.b);

        static string V(Vector3 v) => string.Format(Inv, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z);
    }
}
