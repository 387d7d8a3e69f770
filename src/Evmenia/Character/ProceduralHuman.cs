using UMA.CharacterSystem;
using UnityEngine;

namespace Evmenia.Character
{
    /// <summary>
    /// The player's visible body, built from plain parts under a "Body" child that carries the
    /// DynamicCharacterAvatar (the avatar the creator grounds). Rebuild applies the creator's
    /// choices to the parts.
    /// </summary>
    public sealed class ProceduralHuman : MonoBehaviour
    {
        public enum BodySex { Woman, Man }

        public static readonly Color[] SkinColors =
        {
            new Color(.98f, .84f, .72f), new Color(.91f, .72f, .57f), new Color(.78f, .57f, .42f),
            new Color(.6f, .41f, .28f), new Color(.42f, .28f, .19f), new Color(.28f, .18f, .12f)
        };
        public static readonly Color[] HairColors =
        {
            new Color(.08f, .06f, .05f), new Color(.3f, .19f, .1f), new Color(.55f, .36f, .18f),
            new Color(.85f, .7f, .42f), new Color(.6f, .22f, .1f), new Color(.75f, .75f, .72f)
        };
        public static readonly Color[] EyeColors =
        {
            new Color(.35f, .22f, .1f), new Color(.25f, .45f, .75f), new Color(.3f, .55f, .3f),
            new Color(.5f, .5f, .52f), new Color(.6f, .45f, .15f)
        };

        [Header("Basics")]
        public string characterName = "Putnik";
        public BodySex sex = BodySex.Man;
        public int skinTone = 1;
        [Header("Body")]
        public float heightCm = 175f;
        public float thin = .3f, strong = .4f, heavy = .2f, chestBuild = .5f, armBuild = .5f;
        [Header("Hair")]
        public int hairStyle = 1, hairColor = 1, beardStyle;
        [Header("Face")]
        public int eyeColor;
        public float eyeSize = .5f, ears = .5f, cheeks = .5f, lips = .5f, nose = .5f;

        private const int Torso = 0, Head = 1, Arms = 2, Legs = 3, Eyes = 4, Ears = 5, Nose = 6, Lips = 7, Cheeks = 8, Hair = 9, Beard = 10;
        private static readonly string[] PartNames = { "Torso", "Head", "Arms", "Legs", "Eyes", "Ears", "Nose", "Lips", "Cheeks", "Hair", "Beard" };
        // Centre and size in metres of each part of a 175 cm body standing at the origin. Hair
        // and beard centres are the top they hang from, since their styles change their length.
        private static readonly Vector3[] Centres =
        {
            new Vector3(0f, 1.2f, 0f), new Vector3(0f, 1.6f, 0f), new Vector3(0f, 1.19f, 0f), new Vector3(0f, .45f, 0f),
            new Vector3(0f, 1.63f, .1f), new Vector3(0f, 1.6f, 0f), new Vector3(0f, 1.58f, .12f), new Vector3(0f, 1.53f, .11f),
            new Vector3(0f, 1.56f, .09f), new Vector3(0f, 1.76f, -.01f), new Vector3(0f, 1.55f, .08f)
        };
        private static readonly Vector3[] Sizes =
        {
            new Vector3(.4f, .6f, .24f), new Vector3(.2f, .26f, .22f), new Vector3(.74f, .62f, .12f), new Vector3(.34f, .9f, .2f),
            new Vector3(.12f, .03f, .02f), new Vector3(.26f, .07f, .04f), new Vector3(.03f, .05f, .04f), new Vector3(.06f, .02f, .02f),
            new Vector3(.16f, .04f, .03f), new Vector3(.23f, .1f, .25f), new Vector3(.14f, .05f, .05f)
        };
        // Styles 1 to 3: short, shoulder length and long hair; stubble, short and full beard.
        private static readonly Vector3[] HairShapes = { new Vector3(1f, .6f, 1f), new Vector3(1.05f, 1.6f, 1.05f), new Vector3(1.1f, 4f, 1.12f) };
        private static readonly Vector3[] BeardShapes = { new Vector3(.9f, .8f, .8f), new Vector3(1f, 1.8f, 1.1f), new Vector3(1.1f, 3.4f, 1.3f) };

        private Transform body;
        private Renderer[] parts;

        private void Awake() { Rebuild(); }

        // A scene may set the fields after AddComponent ran Awake, so they are applied again.
        private void Start() { Rebuild(); }

        public void Rebuild()
        {
            if (body == null) Build();
            body.localScale = Vector3.one * Mathf.Max(100f, heightCm) / 175f;
            float woman = sex == BodySex.Woman ? 1f : 0f;
            float girth = 1f - .3f * thin + .15f * strong + .4f * heavy;
            Shape(Torso, new Vector3(girth * (1f - .12f * woman) + .1f * strong, 1f, girth + .35f * chestBuild - .15f));
            Shape(Head, Vector3.one * (1f - .05f * woman));
            float limb = (1f - .3f * thin + .25f * strong + .2f * heavy) * (.75f + .5f * armBuild);
            Shape(Arms, new Vector3(1f + .12f * (limb - 1f) - .08f * woman, 1f, limb));
            float legs = (1f - .25f * thin + .15f * strong + .3f * heavy) * (1f + .06f * woman);
            Shape(Legs, new Vector3(legs, 1f, legs));
            // A face slider of 0.5 keeps the part's base size; 0 and 1 give 60% and 140%.
            Shape(Eyes, Vector3.one * (.6f + .8f * eyeSize));
            Shape(Ears, Vector3.one * (.6f + .8f * ears));
            Shape(Cheeks, Vector3.one * (.6f + .8f * cheeks));
            Shape(Lips, Vector3.one * (.6f + .8f * lips));
            Shape(Nose, Vector3.one * (.6f + .8f * nose));
            Hang(Hair, hairStyle, HairShapes, -.02f);
            // A woman shows no beard whatever beardStyle holds.
            Hang(Beard, woman > 0f ? 0 : beardStyle, BeardShapes, .01f);

            Color skin = Pick(SkinColors, skinTone);
            Color hair = Pick(HairColors, hairColor);
            // Colours go through renderer.material, the renderer's own instance of its material.
            foreach (int i in new[] { Head, Arms, Ears, Nose }) parts[i].material.color = skin;
            parts[Lips].material.color = new Color(skin.r * .85f, skin.g * .55f, skin.b * .55f);
            parts[Cheeks].material.color = new Color(skin.r, skin.g * .9f, skin.b * .88f);
            parts[Eyes].material.color = Pick(EyeColors, eyeColor);
            parts[Hair].material.color = hair;
            parts[Beard].material.color = hair;
            parts[Torso].material.color = new Color(.47f, .34f, .2f);
            parts[Legs].material.color = new Color(.22f, .2f, .18f);
        }

        private void Build()
        {
            GameObject root = new GameObject("Body");
            root.transform.SetParent(transform, false);
            root.AddComponent<DynamicCharacterAvatar>();
            body = root.transform;
            parts = new Renderer[PartNames.Length];
            for (int i = 0; i < PartNames.Length; i++)
            {
                GameObject part = new GameObject(PartNames[i]);
                part.transform.SetParent(body, false);
                parts[i] = part.AddComponent<SkinnedMeshRenderer>();
                parts[i].material = new Material(Shader.Find("Standard"));
            }
        }

        private void Shape(int i, Vector3 factor)
        {
            Transform part = parts[i].transform;
            part.localPosition = Centres[i];
            part.localScale = new Vector3(Sizes[i].x * factor.x, Sizes[i].y * factor.y, Sizes[i].z * factor.z);
        }

        /// <summary>
        /// Style 0 hides the part; 1 to 3 pick its shape, hanging down from its top and moved
        /// forward by lean per unit of extra length (long hair goes behind the face).
        /// </summary>
        private void Hang(int i, int style, Vector3[] shapes, float lean)
        {
            Transform part = parts[i].transform;
            part.gameObject.SetActive(style > 0);
            if (style <= 0) return;
            Vector3 shape = shapes[System.Math.Min(style, shapes.Length) - 1];
            Shape(i, shape);
            part.localPosition += new Vector3(0f, -part.localScale.y * .5f, lean * (shape.y - 1f));
        }

        private static Color Pick(Color[] palette, int index)
        {
            return palette[System.Math.Clamp(index, 0, palette.Length - 1)];
        }
    }
}
