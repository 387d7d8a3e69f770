/*
 * Runs a step-by-step character creation screen, drawn with Unity's immediate-mode GUI, on the
 * same object as a ProceduralHuman. Each edit is written straight into that component's fields and
 * followed by its Rebuild call. While the screen is visible, the character is pinned to a fixed
 * creation spot, movement is switched off through the ThirdPersonController, the animator is
 * frozen and the cursor is freed; F2 or the final button hides the screen and reverses these
 * settings. The current step picks the camera focus sent to ThirdPersonCamera and the draw method
 * that fills the scrollable panel.
 */
using Evmenia.CameraSystem;
using Evmenia.Player;
using UMA.CharacterSystem;
using UnityEngine;

namespace Evmenia.Character
{
    [RequireComponent(typeof(ProceduralHuman))]
    public sealed class CharacterCreatorUI : MonoBehaviour
    {
        /// <summary>
        /// The order of these values matters: the progress chips, stepNames and the Back/Next
        /// arithmetic (step - 1, step + 1) all treat them as consecutive integers from 0 to 4.
        /// </summary>
        private enum CreatorStep { Basics, Body, Hair, Face, Finish }

        /// <summary>
        /// Indexed by (int)step, so it needs exactly one entry per CreatorStep, in the same order.
        /// </summary>
        private readonly string[] stepNames = { "Zaklad", "Telo", "Vlasy", "Tvar", "Hotovo" };

        private ProceduralHuman human;
        private ThirdPersonController controller;
        private ThirdPersonCamera gameCamera;
        private CreatorStep step;
        private bool visible = true;
        /// <summary>
        /// Captured in Awake from the starting x and z, with y forced to 0.2. That is the top of
        /// the stand: Unity's cylinder primitive is 2 units tall, so a y scale of 0.1 centred at
        /// 0.1 spans 0 to 0.2.
        /// </summary>
        private Vector3 creationPosition;
        private Quaternion creationRotation;
        /// <summary>
        /// Cached on first successful lookup in AlignAvatarToStand; stays null until a
        /// DynamicCharacterAvatar appears under this object.
        /// </summary>
        private Transform avatarRoot;
        private Texture2D cursorTexture;
        private Texture2D panelTexture;
        private Texture2D buttonTexture;
        private Texture2D activeTexture;
        private GUIStyle panelStyle;
        private GUIStyle titleStyle;
        private GUIStyle labelStyle;
        private GUIStyle buttonStyle;
        private GUIStyle activeButtonStyle;
        private Vector2 scrollPosition;
        /// <summary>
        /// True only while the Face step shows the eye close-up; every SetStep clears it.
        /// </summary>
        private bool eyeCloseup;

        /// <summary>
        /// Mirrors visible through SetVisible and is cleared in OnDestroy. Being static, it is
        /// shared by every instance, so the last instance to change it sets the value.
        /// </summary>
        public static bool IsAnyCreatorOpen { get; private set; }

        private void Awake()
        {
            human = GetComponent<ProceduralHuman>();
            // May be null; SetVisible checks it before toggling movement.
            controller = GetComponent<ThirdPersonController>();
            if (GetComponent<CharacterAnimationDriver>() == null)
                gameObject.AddComponent<CharacterAnimationDriver>();
            // Keeps the spawn x and z but puts the feet level with the stand top, whatever height
            // the object started at.
            creationPosition = new Vector3(transform.position.x, 0.2f, transform.position.z);
            creationRotation = transform.rotation;
            // Runtime textures are owned by this component and released in OnDestroy.
            cursorTexture = CircleTexture(32, new Color(0.93f, 0.68f, 0.2f));
            panelTexture = SolidTexture(new Color(0.025f, 0.055f, 0.055f, 0.88f));
            buttonTexture = SolidTexture(new Color(0.10f, 0.16f, 0.15f, 0.98f));
            activeTexture = SolidTexture(new Color(0.66f, 0.18f, 0.10f, 1.00f));
        }

        private void Start()
        {
            // The stand is created before the character is moved onto it, using the position
            // captured in Awake.
            EnsureCreationStand();
            transform.SetPositionAndRotation(creationPosition, creationRotation);
            // Looked up in Start, after every Awake in the scene has run. When no camera exists,
            // focus and rotation calls are skipped throughout.
            gameCamera = Object.FindFirstObjectByType<ThirdPersonCamera>();
            SetVisible(true);
            SetStep(CreatorStep.Basics);
        }

        private void Update()
        {
            // F2 is read even while hidden. Reopening resumes at the remembered step, because
            // SetVisible re-applies SetStep(step).
            if (Input.GetKeyDown(KeyCode.F2)) SetVisible(!visible);
            if (!visible) return;
            // The pin is applied again here and in LateUpdate, so movement applied by other
            // components during the frame is overwritten before rendering.
            transform.SetPositionAndRotation(creationPosition, creationRotation);

            // Yaw controls the game camera around the locked creator character.
            if (gameCamera != null && Input.GetMouseButton(1))
                gameCamera.RotateCreator(Input.GetAxis("Mouse X") * 4f);
        }

        private void LateUpdate()
        {
            if (!visible) return;
            transform.SetPositionAndRotation(creationPosition, creationRotation);
            // Grounding runs after the pin, so it measures the avatar at its final spot for the
            // frame.
            AlignAvatarToStand();
        }

        /// <summary>
        /// Every side effect follows the same flag: visible means movement off, animator speed 0,
        /// cursor unlocked, shown and drawn with the custom circle. Hidden reverses each of these.
        /// </summary>
        private void SetVisible(bool value)
        {
            visible = value;
            IsAnyCreatorOpen = visible;
            if (controller != null) controller.CanMove = !visible;
            // Only the first Animator found in the children, including inactive ones, is paused or
            // resumed.
            Animator animator = GetComponentInChildren<Animator>(true);
            if (animator != null) animator.speed = visible ? 0f : 1f;
            Cursor.lockState = visible ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = visible;
            // Hotspot (2,2) puts the click point near the circle's top-left edge; passing null
            // restores the system cursor.
            Cursor.SetCursor(visible ? cursorTexture : null, new Vector2(2, 2), CursorMode.Auto);
            // Re-applying the current step resets scroll and close-up and sends the camera focus
            // again.
            if (visible) SetStep(step);
        }

        /// <summary>
        /// Scroll and close-up are reset even without a camera. Focus mapping: Hair goes to Head,
        /// Face goes to Face, and Basics, Body and Finish all go to Body.
        /// </summary>
        private void SetStep(CreatorStep newStep)
        {
            step = newStep;
            scrollPosition = Vector2.zero;
            eyeCloseup = false;
            if (gameCamera == null) return;
            ThirdPersonCamera.CreatorFocus focus = step == CreatorStep.Hair
                ? ThirdPersonCamera.CreatorFocus.Head
                : step == CreatorStep.Face
                    ? ThirdPersonCamera.CreatorFocus.Face
                    : ThirdPersonCamera.CreatorFocus.Body;
            gameCamera.SetCreatorFocus(focus);
        }

        private void OnGUI()
        {
            // Styles are built here rather than in Awake because GUI.skin is only available inside
            // OnGUI.
            EnsureStyles();
            if (!visible)
            {
                // While hidden, only the F2 hint is drawn, pinned to the top-right corner.
                GUI.Label(new Rect(Screen.width - 190, 16, 180, 24), "F2 - tvorba postavy");
                return;
            }

            // On an 800-pixel-wide screen, 800 × 0.34 = 272, which is under 320, so the panel is
            // 272 wide.
            float width = Mathf.Min(320f, Screen.width * 0.34f);
            float height = Mathf.Min(540f, Screen.height - 32f);
            Rect panel = new Rect(16f, (Screen.height - height) * 0.5f, width, height);
            GUI.Box(panel, GUIContent.none, panelStyle);
            GUI.BeginGroup(panel);
            GUI.Label(new Rect(18f, 14f, width - 36f, 30f), "TVORBA POSTAVY", titleStyle);
            DrawProgress(width);
            // 154 = 82 above the scroll area for the title and chips, plus 72 below for the
            // navigation buttons. For a height of 540, the body is 386; the floor of 120 covers
            // very short screens.
            float bodyHeight = Mathf.Max(120f, height - 154f);
            Rect scrollRect = new Rect(0f, 82f, width, bodyHeight);
            // 18 pixels are reserved for the vertical scrollbar, which is always shown because the
            // last BeginScrollView argument is true.
            float scrollWidth = width - 18f;
            scrollPosition = GUI.BeginScrollView(scrollRect, scrollPosition, new Rect(0f, 0f, scrollWidth, ContentHeight()), false, true);
            float y = 0f;
            // Coordinates from here to EndScrollView are relative to the scroll content, so y
            // starts at 0.
            GUI.Label(new Rect(20f, y, scrollWidth - 40f, 28f), stepNames[(int)step], titleStyle);
            y += 42f;
            switch (step)
            {
                case CreatorStep.Basics: DrawBasics(scrollWidth, ref y); break;
                case CreatorStep.Body: DrawBody(scrollWidth, ref y); break;
                case CreatorStep.Hair: DrawHair(scrollWidth, ref y); break;
                case CreatorStep.Face: DrawFace(scrollWidth, ref y); break;
                case CreatorStep.Finish: DrawFinish(scrollWidth, ref y); break;
            }
            GUI.EndScrollView();
            DrawNavigation(width, height);
            GUI.EndGroup();

            // These buttons sit outside the group, so they use screen coordinates and are centred
            // horizontally near the bottom.
            float turnY = Screen.height - 58;
            // The camera check comes after GUI.Button, so the button is still drawn and clickable
            // when no camera exists; the click just does nothing.
            if (GUI.Button(new Rect(Screen.width * 0.5f - 51, turnY, 36, 32), "<", buttonStyle) && gameCamera != null)
                gameCamera.RotateCreator(-18f);
            if (GUI.Button(new Rect(Screen.width * 0.5f + 15, turnY, 36, 32), ">", buttonStyle) && gameCamera != null)
                gameCamera.RotateCreator(18f);
        }

        private void DrawProgress(float width)
        {
            float gap = 12f;
            // For a width of 320: (320 − 40 − 48) / 5 = 46.4, which is capped to 38. Narrow panels
            // shrink the chips instead.
            float chip = Mathf.Min(38f, (width - 40f - gap * 4f) / 5f);
            for (int i = 0; i < 5; i++)
            {
                GUIStyle style = i == (int)step ? activeButtonStyle : buttonStyle;
                GUI.Box(new Rect(20f + i * (chip + gap), 49f, chip, 21f), (i + 1).ToString(), style);
            }
        }

        private void DrawBasics(float width, ref float y)
        {
            GUI.Label(new Rect(20, y, width - 40, 22), "Pohlavie", labelStyle);
            y += 26f;
            float gap = 14f;
            float half = (width - 40f - gap) * 0.5f;

            // Choosing the woman body also resets beardStyle to 0, since the Hair step only offers
            // beards for the man body.
            if (ChoiceButton(new Rect(20f, y, half, 30), "Zena", human.sex == ProceduralHuman.BodySex.Woman))
            {
                human.sex = ProceduralHuman.BodySex.Woman;
                human.beardStyle = 0;
                human.Rebuild();
            }
            if (ChoiceButton(new Rect(width - 20f - half, y, half, 30), "Muz", human.sex == ProceduralHuman.BodySex.Man))
            {
                human.sex = ProceduralHuman.BodySex.Man;
                human.Rebuild();
            }

            y += 54f;
            GUI.Label(new Rect(20, y, width - 40, 22), "Farba pleti", labelStyle);
            y += 28f;
            // The palette does not advance y itself; the caller adds 54 afterwards.
            DrawColorPalette(y, ProceduralHuman.SkinColors, human.skinTone, value => human.skinTone = value);
            y += 54f;
            GUI.Label(new Rect(20, y, width - 40, 44), "Kamera zostava uzamknuta na postave pocas celej tvorby.", labelStyle);
        }

        private void DrawBody(float width, ref float y)
        {
            // The only slider with a suffix, so it shows rounded centimetres (172.6 shows "173
            // cm"). The others show 0–1 as a percentage.
            DrawSlider(width, ref y, "Vyska", human.heightCm, 145, 192, " cm", value => human.heightCm = value);
            DrawSlider(width, ref y, "Chuda postava", human.thin, 0, 1, string.Empty, value => human.thin = value);
            DrawSlider(width, ref y, "Silna postava", human.strong, 0, 1, string.Empty, value => human.strong = value);
            DrawSlider(width, ref y, "Mohutna postava", human.heavy, 0, 1, string.Empty, value => human.heavy = value);
            DrawSlider(width, ref y, "Hrudnik", human.chestBuild, 0, 1, string.Empty, value => human.chestBuild = value);
            DrawSlider(width, ref y, "Ruky a ramena", human.armBuild, 0, 1, string.Empty, value => human.armBuild = value);
        }

        private void DrawHair(float width, ref float y)
        {
            GUI.Label(new Rect(20, y, width - 40, 22), "Uces", labelStyle);
            y += 28f;
            // Four options numbered 0 to 3; index 0 gets its own label in DrawNumberChoices.
            DrawNumberChoices(width, ref y, 4, human.hairStyle, value => human.hairStyle = value);
            GUI.Label(new Rect(20, y, width - 40, 22), "Farba vlasov", labelStyle);
            y += 28f;
            DrawColorPalette(y, ProceduralHuman.HairColors, human.hairColor, value => human.hairColor = value);
            y += 54f;
            // The beard row only appears for the man body, and the woman body sees a note instead.
            // The Basics step already zeroes the beard on switching to the woman body.
            if (human.sex == ProceduralHuman.BodySex.Man)
            {
                GUI.Label(new Rect(20, y, width - 40, 22), "Brada", labelStyle);
                y += 28f;
                DrawNumberChoices(width, ref y, 4, human.beardStyle, value => human.beardStyle = value);
            }
            else GUI.Label(new Rect(20, y, width - 40, 44), "Brada je dostupna pre muzsku postavu.", labelStyle);
        }

        private void DrawFace(float width, ref float y)
        {
            GUI.Label(new Rect(20, y, width - 40, 22), "Farba oci", labelStyle);
            y += 26f;
            DrawColorPalette(y, ProceduralHuman.EyeColors, human.eyeColor, value => human.eyeColor = value);
            y += 44f;
            // This toggles focus directly instead of going through SetStep, so the close-up lasts
            // until the step changes; SetStep then resets it to Face.
            if (GUI.Button(new Rect(28, y, width - 56, 29), eyeCloseup ? "Zobrazit celu tvar" : "Priblizit oci", eyeCloseup ? activeButtonStyle : buttonStyle))
            {
                eyeCloseup = !eyeCloseup;
                if (gameCamera != null)
                    gameCamera.SetCreatorFocus(eyeCloseup ? ThirdPersonCamera.CreatorFocus.Eye : ThirdPersonCamera.CreatorFocus.Face);
            }
            y += 44f;
            DrawSlider(width, ref y, "Oci", human.eyeSize, 0, 1, string.Empty, value => human.eyeSize = value);
            DrawSlider(width, ref y, "Usi", human.ears, 0, 1, string.Empty, value => human.ears = value);
            DrawSlider(width, ref y, "Lica", human.cheeks, 0, 1, string.Empty, value => human.cheeks = value);
            DrawSlider(width, ref y, "Pery", human.lips, 0, 1, string.Empty, value => human.lips = value);
            DrawSlider(width, ref y, "Nos", human.nose, 0, 1, string.Empty, value => human.nose = value);
        }

        private void DrawFinish(float width, ref float y)
        {
            GUI.Label(new Rect(20, y, width - 40, 22), "Meno postavy", labelStyle);
            y += 30f;
            // The name is edited in place on the ProceduralHuman, capped at 20 characters.
            human.characterName = GUI.TextField(new Rect(20, y, width - 40, 36), human.characterName, 20);
            y += 60f;
            GUI.Label(new Rect(20, y, width - 40, 80), "Postavu si este mozes otocit a skontrolovat. Po potvrdeni sa odomkne pohyb a herna kamera.", labelStyle);
        }

        /// <summary>
        /// Back is hidden on the first step. On the last step, Next is replaced by the enter
        /// button, which hides the creator and hands control back to movement and the game camera.
        /// </summary>
        private void DrawNavigation(float width, float height)
        {
            float y = height - 54f;
            if (step != CreatorStep.Basics && GUI.Button(new Rect(24f, y, 88f, 30f), "Spat", buttonStyle))
                SetStep(step - 1);
            if (step != CreatorStep.Finish)
            {
                if (GUI.Button(new Rect(width - 112f, y, 88f, 30f), "Dalej", activeButtonStyle))
                    SetStep(step + 1);
            }
            else if (GUI.Button(new Rect(width - 164f, y, 140f, 30f), "Vstupit do sveta", activeButtonStyle))
                SetVisible(false);
        }

        /// <summary>
        /// These fixed heights must cover how far each draw method advances y, or the bottom
        /// controls cannot be scrolled into view. For example, Body needs 42 + 6 × 48 = 330, which
        /// fits in 390.
        /// </summary>
        private float ContentHeight()
        {
            switch (step)
            {
                case CreatorStep.Body: return 390f;
                case CreatorStep.Hair: return 300f;
                case CreatorStep.Face: return 390f;
                case CreatorStep.Finish: return 230f;
                default: return 260f;
            }
        }

        private void DrawSlider(float width, ref float y, string name, float value, float min, float max, string suffix, System.Action<float> apply)
        {
            // With a suffix, the raw value is rounded; otherwise 0–1 is shown as a percentage, so
            // 0.456 shows "46%".
            string display = suffix.Length > 0
                ? Mathf.RoundToInt(value).ToString() + suffix
                : Mathf.RoundToInt(value * 100f).ToString() + "%";
            GUI.Label(new Rect(20, y, width - 40, 20), name, labelStyle);
            GUI.Label(new Rect(width - 82, y, 62, 20), display, labelStyle);
            y += 20f;
            float next = GUI.HorizontalSlider(new Rect(20, y, width - 40, 18), value, min, max);
            // HorizontalSlider returns the same value when untouched, so Rebuild only runs on real
            // changes, not on every repaint.
            if (!Mathf.Approximately(next, value)) { apply(next); human.Rebuild(); }
            y += 28f;
        }

        private void DrawNumberChoices(float width, ref float y, int count, int selected, System.Action<int> apply)
        {
            float gap = 13f;
            // With a width of 302 and four buttons: (302 − 40 − 39) / 4 = 55.75 pixels each.
            float buttonWidth = (width - 40f - gap * (count - 1)) / count;
            for (int i = 0; i < count; i++)
            {
                string label = i == 0 ? "Bez" : i.ToString();
                if (ChoiceButton(new Rect(20f + i * (buttonWidth + gap), y, buttonWidth, 28), label, selected == i))
                { apply(i); human.Rebuild(); }
            }
            // Advances by 48: 28 for the button row plus 20 of spacing.
            y += 48f;
        }

        /// <summary>
        /// Swatches are 26 pixels wide on a 40-pixel pitch with no wrapping, so the row grows to
        /// the right with each extra colour.
        /// </summary>
        private void DrawColorPalette(float y, Color[] colors, int selected, System.Action<int> apply)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                Color previous = GUI.color;
                // GUI.color tints the button, so each swatch shows its palette colour, brightened
                // by 1.55 when selected and 1.15 otherwise.
                GUI.color = colors[i] * (selected == i ? 1.55f : 1.15f);
                if (GUI.Button(new Rect(20f + i * 40f, y, 26, 26), GUIContent.none, selected == i ? activeButtonStyle : buttonStyle))
                { apply(i); human.Rebuild(); }
                // Restored each pass so later controls are not tinted by the last swatch.
                GUI.color = previous;
            }
        }

        private bool ChoiceButton(Rect rect, string text, bool selected)
        {
            return GUI.Button(rect, text, selected ? activeButtonStyle : buttonStyle);
        }

        private void EnsureStyles()
        {
            // panelStyle acts as the flag for the whole set, because every style is created
            // together in one pass.
            if (panelStyle != null) return;
            panelStyle = new GUIStyle(GUI.skin.box);
            panelStyle.normal.background = panelTexture;
            titleStyle = new GUIStyle(GUI.skin.label) { fontSize = 18, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleLeft };
            titleStyle.normal.textColor = new Color(0.96f, 0.85f, 0.66f);
            labelStyle = new GUIStyle(GUI.skin.label) { fontSize = 14, wordWrap = true };
            labelStyle.normal.textColor = new Color(0.91f, 0.92f, 0.87f);
            buttonStyle = new GUIStyle(GUI.skin.button) { fontSize = 13, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
            buttonStyle.normal.background = buttonTexture; buttonStyle.normal.textColor = Color.white;
            buttonStyle.hover.background = buttonTexture; buttonStyle.hover.textColor = new Color(1f, 0.82f, 0.45f);
            buttonStyle.active.background = activeTexture; buttonStyle.active.textColor = Color.white;
            // A copy of buttonStyle that differs only in its normal and hover backgrounds, so
            // fonts and text colours stay in step.
            activeButtonStyle = new GUIStyle(buttonStyle);
            activeButtonStyle.normal.background = activeTexture;
            activeButtonStyle.hover.background = activeTexture;
        }

        /// <summary>
        /// A 1×1 texture that GUI styles stretch over the whole control.
        /// </summary>
        private static Texture2D SolidTexture(Color color)
        {
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.SetPixel(0, 0, color); texture.Apply();
            return texture;
        }

        private void EnsureCreationStand()
        {
            // Found by name, so any existing object with this name, including one made by an
            // earlier creator instance, is reused.
            if (GameObject.Find("Character Creation Stand") != null) return;
            GameObject stand = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
            stand.name = "Character Creation Stand";
            stand.transform.position = new Vector3(creationPosition.x, 0.1f, creationPosition.z);
            stand.transform.localScale = new Vector3(1.25f, 0.1f, 1.25f);
            stand.GetComponent<Renderer>().material.color = new Color(0.28f, 0.22f, 0.12f);
        }

        /// <summary>
        /// Unions the bounds of active skinned meshes at least 0.1 tall. It skips totals under 0.5
        /// or over 3.5 as incomplete or implausible, then shifts the avatar so its lowest point
        /// sits at creationPosition.y and it is centred on x and z. For example, a min y of 0.25
        /// gives a y correction of −0.05, while an x offset of 0.002 falls in the dead zone and
        /// becomes 0.
        /// </summary>
        private void AlignAvatarToStand()
        {
            if (avatarRoot == null)
            {
                DynamicCharacterAvatar avatar = GetComponentInChildren<DynamicCharacterAvatar>(true);
                if (avatar == null) return;
                avatarRoot = avatar.transform;
            }

            // Measure only the complete visible avatar. Animation, controller, capsule,
            // UI or camera pivot must never influence the vertical grounding.
            SkinnedMeshRenderer[] renderers = avatarRoot.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            bool foundAny = false; Bounds bounds = default;
            foreach (SkinnedMeshRenderer renderer in renderers)
            {
                if (!renderer.gameObject.activeInHierarchy || renderer.bounds.size.y < 0.1f) continue;
                if (!foundAny) { bounds = renderer.bounds; foundAny = true; }
                else bounds.Encapsulate(renderer.bounds);
            }
            if (!foundAny || bounds.size.y < 0.5f || bounds.size.y > 3.5f) return;

            Vector3 correction = new Vector3(
                creationPosition.x - bounds.center.x,
                creationPosition.y - bounds.min.y,
                creationPosition.z - bounds.center.z);
            // Dead zones stop sub-millimetre bounds noise from nudging the avatar every frame.
            if (Mathf.Abs(correction.x) < 0.003f) correction.x = 0f;
            if (Mathf.Abs(correction.y) < 0.006f) correction.y = 0f;
            if (Mathf.Abs(correction.z) < 0.003f) correction.z = 0f;
            if (correction.sqrMagnitude > 0f) avatarRoot.position += correction;
            Animator animator = avatarRoot.GetComponent<Animator>();
            // Freezes the avatar's own Animator each frame while visible, in case it differs from
            // the one paused in SetVisible.
            if (animator != null) animator.speed = 0f;
        }

        /// <summary>
        /// For a size of 32, the centre is (15.5, 15.5) and the radius is 15.04. Pixels within it
        /// take the colour, and the rest are transparent.
        /// </summary>
        private static Texture2D CircleTexture(int size, Color color)
        {
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGBA32, false); texture.filterMode = FilterMode.Bilinear;
            Vector2 center = Vector2.one * (size - 1) * 0.5f; float radius = size * 0.47f;
            for (int y = 0; y < size; y++) for (int x = 0; x < size; x++)
                    texture.SetPixel(x, y, Vector2.Distance(new Vector2(x, y), center) <= radius ? color : Color.clear);
            texture.Apply(); return texture;
        }

        /// <summary>
        /// Releases the runtime textures and clears the shared flag; the cursor state is left as it
        /// is.
        /// </summary>
        private void OnDestroy()
        {
            if (cursorTexture != null) Destroy(cursorTexture);
            if (panelTexture != null) Destroy(panelTexture);
            if (buttonTexture != null) Destroy(buttonTexture);
            if (activeTexture != null) Destroy(activeTexture);
            IsAnyCreatorOpen = false;
        }
    }
}
