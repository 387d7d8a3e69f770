/*
 * End-to-end tests of the Evmenia scene: each boots it, drives the character creator and the
 * player through command strings given to Do (gui buttons by label, slider, key press, hold and
 * release, mouse, typing, run, and screen for the shown text) and checks positions, bounds, the
 * camera, the animator, HUD text and the needs, spring, damage zone and rest rules. Enter is the
 * shared way into play: it boots, runs any extra creator commands, then clicks through the four
 * Dalej steps and Vstupit do sveta. The Rules tests reach private fields through Set and Carried
 * by reflection, and Put moves the player to exact spots.
 */
using System.Reflection;
using Evmenia.Combat;
using Evmenia.Survival;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EvmeniaTests : Play
    {
        /// <summary>
        /// Every helper below looks the Player up again on each use, so none holds an object from
        /// an earlier boot.
        /// </summary>
        static GameObject P => GameObject.Find("Player");
        static Health Hp => P.GetComponent<Health>();
        static PlayerNeeds Needs => P.GetComponent<PlayerNeeds>();
        static PlayerInventory Inv => P.GetComponent<PlayerInventory>();
        static Animator Anim => P.GetComponentInChildren<Animator>();
        static Vector3 Pos => P.transform.position;
        static Vector3 Cam => Camera.main.transform.position;
        /// <summary>
        /// World-space renderer bounds of the named object; tests compare its size or centre before
        /// and after a change.
        /// </summary>
        static Bounds B(string n) => GameObject.Find(n).GetComponent<Renderer>().bounds;
        /// <summary>
        /// Reads PlayerInventory's private water field by reflection and casts it to int; if the
        /// field is renamed, GetField gives null and the read throws.
        /// </summary>
        static int Carried => (int)Inv.GetType().GetField("water", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Inv);
        /// <summary>
        /// Writes a private instance field by name; with these flags GetField finds fields declared
        /// on the object's own type, not private ones of a base class.
        /// </summary>
        static void Set(object o, string f, object v) =>
            o.GetType().GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);

        /// <summary>
        /// Angle in degrees between two rotations as 2·acos(|dot|): the absolute value treats q and
        /// −q as the same rotation, and Min(1) keeps rounding above 1 from making Acos NaN. Equal
        /// rotations give 0; a 90° turn about one axis has a dot of about 0.707, acos 45°, so 90.
        /// </summary>
        static float Turn(Quaternion a, Quaternion b) => 2f * Mathf.Rad2Deg * System.MathF.Acos(Mathf.Min(1f, Mathf.Abs(Quaternion.Dot(a, b))));

        /// <summary>
        /// Passes when a is within 0.005 of e.
        /// </summary>
        static void Near(float e, float a) => Assert.InRange(a, e - .005f, e + .005f);

        static void Enter(params string[] before)
        {
            Boot("Evmenia");
            Do(before);
            // Four Dalej steps walk the creator to its last page, and Vstupit do sveta enters the
            // world.
            Do("gui Dalej", "gui Dalej", "gui Dalej", "gui Dalej", "gui Vstupit do sveta", "run 0.1");
        }

        /// <summary>
        /// Holds the key for s seconds of play, then lets go.
        /// </summary>
        static void Walk(string key, float s) => Do("hold " + key, "run " + s, "release " + key);

        /// <summary>
        /// The CharacterController is off while the position is written, the usual Unity way to
        /// teleport one, as an enabled controller can override a direct transform change.
        /// </summary>
        static void Put(Vector3 at)
        {
            var cc = P.GetComponent<CharacterController>();
            cc.enabled = false;
            P.transform.position = at;
            cc.enabled = true;
        }

        // Creator steps change the body, frame it, turn, hide with F2, and "Vstupit do sveta" frees movement.
        [Fact]
        public void Creator()
        {
            Boot("Evmenia");
            // Choosing Zena shows the Zaklad step, found in the returned screen text.
            Assert.Contains("label: Zaklad", Do("gui Zena", "screen"));
            float legs = B("Legs").size.y, cam = Cam.y;
            // Slider 0 at 150 on the next step shortens the legs by over 0.05 and lowers the
            // camera with them.
            Do("gui Dalej", "slider 0 150", "run 0.1");
            Assert.True(B("Legs").size.y < legs - .05f);
            Assert.True(Cam.y < cam);
            float hair = B("Hair").size.y;
            // Option 3 on the hair step makes the hair over 0.1 taller with the camera at z 1–1.4;
            // Priblizit oci then brings it to 0.2–0.6.
            Do("gui Dalej", "gui 3", "run 0.1");
            Assert.True(B("Hair").size.y > hair + .1f);
            Assert.InRange(Cam.z, 1f, 1.4f);
            Do("gui Dalej", "gui Priblizit oci", "run 0.1");
            Assert.InRange(Cam.z, .2f, .6f);
            // The > button moves the camera to x above 0.02, and a right-button drag of 10 moves
            // it again, compared to two decimals.
            Do("gui >", "run 0.1");
            float x = Cam.x;
            Assert.True(x > .02f);
            Do("mousedown right", "mouse 10 0", "mouseup right", "run 0.1");
            Assert.NotEqual(x, Cam.x, 2);
            // Typing Jana on the name step and pressing F2 hides the creator and locks the cursor;
            // F2 again brings it back with the name kept.
            Do("gui Dalej", "type Jana", "press F2", "run 0.1");
            string s = Screen();
            Assert.DoesNotContain("TVORBA POSTAVY", s);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Contains("field: Jana", Do("press F2", "run 0.1", "screen"));
            // Entering the world hides and locks the cursor and shows the F2 hint; one second of W
            // then takes the player past z 1.5.
            s = Do("gui Vstupit do sveta", "run 0.1", "screen");
            Assert.Contains("cursor: hidden Locked", s);
            Assert.Contains("F2 - tvorba postavy", s);
            Walk("W", 1);
            Assert.True(Pos.z > 1.5f);
        }

        // Camera-relative walk, sprint and jump; falling off the edge returns; animator speed, grounded, female controller.
        [Fact]
        public void Movement()
        {
            Enter("gui Zena");
            // Choosing Zena before entering gives the female animator controller.
            Assert.Equal("EvmeniaFemaleExploration", Anim.runtimeAnimatorController.name);
            Do("hold W", "run 1");
            // After 1 s of W the animator's Speed is 0.4–0.46 and the player is grounded; 2 s of
            // walking end at z 4–4.6, about 2 per second, with x near 0.
            Assert.InRange(Anim.GetFloat("Speed"), .4f, .46f);
            Assert.True(Anim.GetBool("Grounded"));
            Do("run 1", "release W");
            Assert.InRange(Pos.z, 4f, 4.6f);
            Assert.InRange(Pos.x, -.1f, .1f);
            float z = Pos.z;
            // One second of Shift+W adds more than 3.3 on z, faster than walking.
            Do("hold LeftShift", "hold W", "run 1", "release W", "release LeftShift");
            Assert.True(Pos.z - z > 3.3f);
            // After a settling second, Space lifts the player above y 0.8 within 0.2 s and clears
            // Grounded.
            Do("run 1", "press Space", "run 0.2");
            Assert.True(Pos.y > .8f);
            Assert.False(Anim.GetBool("Grounded"));
            Do("run 1");
            // One second of A moves x by about −2 (−2.2 to −1.8), the same pace as walking
            // forward.
            Walk("A", 1);
            Assert.InRange(Pos.x, -2.2f, -1.8f);
            // Sprinting 9 s forward and 2 s of waiting end at z 38–40.6 within 0.3 of y 0, so
            // leaving the edge ends back at ground height.
            Do("hold LeftShift", "hold W", "run 9", "release W", "release LeftShift", "run 2");
            Assert.InRange(Pos.z, 38f, 40.6f);
            Assert.InRange(Pos.y, -.3f, .3f);
        }

        // Needs drain and show; V drinks, B eats, each says so or that there is none.
        [Fact]
        public void DrinkAndEat()
        {
            Enter();
            // Both bars start full at 100 with a 208-wide texture.
            Assert.Contains("box: VODA  100 / 100 / texture: 208x4 / box: JEDLO  100 / 100", Screen());
            // 14 s at the rates in NeedsRules take about 1.7 thirst and 1.05 hunger, yet both read
            // 99, so the shown number is rounded up; the bar textures narrow to 200–206.
            Do("run 14");
            Assert.Matches(@"VODA  99 / 100 / texture: 20[0-6]x4 / box: JEDLO  99 / 100 / texture: 20[0-6]x4", Screen());
            // The first V drinks the one carried dose back to 100; the second finds none.
            Assert.Contains("Smad bol doplneny", Do("press V", "screen"));
            Assert.Contains("VODA  100 / 100", Screen());
            Assert.Contains("V inventari nemas vodu", Do("press V", "screen"));
            // The player starts with three apples: one B eats, two more empty the loot list, and a
            // fourth has nothing to eat.
            Assert.Contains("Zjedol si jablko", Do("press B", "screen"));
            Assert.Contains("JEDLO  100 / 100", Screen());
            Do("press B", "press B");
            Assert.Empty(Inv.loot);
            Assert.Contains("V inventari nemas jedlo", Do("press B", "screen"));
        }

        // At the spring E drinks, F fills until full, G blocks and the level drains until refused, G again refills.
        [Fact]
        public void Water()
        {
            Enter();
            // Three seconds of A reach the spring, where the E and F prompts show.
            Walk("A", 3);
            Assert.Contains("E - napit sa   |   F - nabrat vodu", Screen());
            Assert.Contains("Smad bol doplneny", Do("press E", "screen"));
            // One dose is carried at the start, so three F presses make 4 and a fourth is refused
            // as full.
            Assert.Contains("Nabral si jednu davku vody", Do("press F", "press F", "press F", "screen"));
            Assert.Equal(4, Carried);
            Assert.Contains("Nadoba na vodu je plna", Do("press F", "screen"));
            GameObject fall = GameObject.Find("FallingWater");
            // G blocks the spring and turns the falling water off; over 20 s the surface drops by
            // more than 0.2, and 15 s later E reports the tank empty.
            Assert.Contains("Pramen je zataraseny", Do("press G", "screen"));
            Assert.False(fall.activeSelf);
            float y = B("WaterSurface").center.y;
            Do("run 20");
            Assert.True(B("WaterSurface").center.y < y - .2f);
            Assert.Contains("Nadrz je prazdna", Do("run 15", "press E", "screen"));
            // With the tank empty F adds nothing, leaving 4.
            Do("press F");
            Assert.Equal(4, Carried);
            // G unblocks; within 5 s drinking is offered again and the falling water is back on.
            Assert.Contains("Pramen je znovu uvolneny", Do("press G", "screen"));
            Assert.Contains("E - napit sa", Do("run 5", "screen"));
            Assert.True(fall.activeSelf);
        }

        // The damage zone drains the shown HP; rest at the bed is refused after damage, later heals fully.
        [Fact]
        public void ZoneAndRest()
        {
            Enter();
            // Three seconds of S put the player in the damage zone, already below full health.
            Walk("S", 3);
            float hp = Hp.Current;
            Assert.InRange(hp, 60f, 99f);
            // One more second takes 19–21 HP, about 20 per second, and the HUD shows the value
            // rounded up.
            Do("run 1");
            Assert.InRange(hp - Hp.Current, 19f, 21f);
            Assert.Contains($"HP  {Mathf.CeilToInt(Hp.Current)} / 100", Screen());
            // Walking back out and right reaches the bed, where rest is refused just after damage.
            Walk("W", 2.4f);
            Walk("D", 3);
            Assert.Contains("Neda sa oddychovat v nebezpecenstve", Do("hold E", "screen"));
            // After 8 s more rest starts, counting from 4; 4.3 s later HP is full and the restored
            // message shows.
            Do("release E", "run 8");
            Assert.Contains("Oddych... 4", Do("press E", "screen"));
            Assert.Contains("HP  100 / 100", Do("run 4.3", "screen"));
            Assert.Contains("Sily su obnovene", Screen());
        }

        // Eating moves the right forearm for the eat's time.
        [Fact]
        public void ArmPose()
        {
            Enter();
            Transform arm = GameObject.Find("RigRightLowerArm").transform;
            Quaternion rest = arm.localRotation;
            // 0.4 s into eating the forearm is turned more than 30° from its rest rotation; a
            // second later it is back within 1°.
            Do("press B", "run 0.4");
            Assert.True(Turn(rest, arm.localRotation) > 30f);
            Do("run 1");
            Assert.True(Turn(rest, arm.localRotation) < 1f);
        }

        // Rules of the needs: drain rate, 1.7x when sprinting, drink/eat caps, damage timers when empty.
        [Fact]
        public void NeedsRules()
        {
            Enter();
            PlayerNeeds n = Needs;
            // Drain follows Time.time: thirst falls 0.12 and hunger 0.075 per second, so 10 s take
            // 1.2 and 0.75.
            float t = n.Thirst, h = n.Hunger, t0 = Time.time;
            Do("run 10");
            float dt = Time.time - t0;
            Near(t - .12f * dt, n.Thirst);
            Near(h - .075f * dt, n.Hunger);
            // The first second of Shift+W is not measured, so sprint is under way; the next 2 s
            // drain 1.7 times as fast, about 0.41 thirst and 0.26 hunger.
            Do("hold LeftShift", "hold W", "run 1");
            t = n.Thirst; h = n.Hunger; t0 = Time.time;
            Do("run 2");
            dt = Time.time - t0;
            Near(.12f * 1.7f * dt, t - n.Thirst);
            Near(.075f * 1.7f * dt, h - n.Hunger);
            Do("release W", "release LeftShift");
            // Drinking 50 from near full stops at 100.
            n.Drink(50f);
            Assert.Equal(100f, n.Thirst);
            // From hunger 90 one apple reaches 100 and leaves 2 of the 3 apples.
            Set(n, "hunger", 90f);
            Do("press B");
            Assert.Equal(100f, n.Hunger, 1);
            Assert.Equal(2, Inv.loot[0].count);
            // With both needs at 0 health drops 3.5 at once (100 → 96.5), holds through 3.9 s,
            // loses 2 more by 4.1 s and 1.5 more by 5.1 s, so the two empty needs hurt on separate
            // timers.
            Set(n, "thirst", 0f);
            Set(n, "hunger", 0f);
            Do("run 0.1");
            Assert.Equal(96.5f, Hp.Current);
            Assert.Contains("Hlad ubera zdravie", Screen());
            Do("run 3.8");
            Assert.Equal(96.5f, Hp.Current);
            Do("run 0.2");
            Assert.Equal(94.5f, Hp.Current);
            Do("run 1");
            Assert.Equal(93f, Hp.Current);
        }

        // Rules of the spring: use distance, fill until full, blocked drains until refused, unblocking refills.
        [Fact]
        public void SpringRules()
        {
            Enter();
            var res = Object.FindFirstObjectByType<WaterReservoir>();
            // At x −3.8 the spring is out of reach and F leaves the starting dose of 1; at −4.2 it
            // is in reach, three presses fill to 4 and the fourth is refused.
            Put(new Vector3(-3.8f, 0f, 0f));
            Do("press F", "run 0.1");
            Assert.Equal(1, Carried);
            Put(new Vector3(-4.2f, 0f, 0f));
            Do("press F", "press F", "press F", "press F", "run 0.1");
            Assert.Equal(4, Carried);
            // With 0.2 water and the spring blocked, the tank is still usable after 2 s but not
            // after 3, and reaches 0 only later, so usable water needs more than a non-zero
            // amount.
            Set(Needs, "thirst", 50f);
            Set(res, "waterAmount", .2f);
            Do("press G", "run 2");
            Assert.True(res.HasUsableWater);
            Do("run 1");
            Assert.False(res.HasUsableWater);
            float t = Needs.Thirst;
            // E on the unusable tank changes thirst by at most 0.1, the drain of that moment.
            Do("press E");
            Assert.InRange(t - Needs.Thirst, 0f, .1f);
            Do("run 5");
            Assert.Equal(0f, res.WaterAmount);
            // Unblocked, the empty tank is back to 1 within 24.1 s, and one E then adds 34.9–35: a
            // 35-point drink from a thirst below 50, clear of the cap.
            Do("press G", "run 24.1");
            Assert.Equal(1f, res.WaterAmount);
            t = Needs.Thirst;
            Do("press E");
            Assert.InRange(Needs.Thirst - t, 34.9f, 35f);
        }

        // Rules of rest: refused within 8 s of damage, saying so for a moment; heals fully only after its 4 s.
        [Fact]
        public void RestRules()
        {
            Enter();
            // Three seconds of D reach the bed; the 50 damage starts the 8 s wait.
            Walk("D", 3);
            Hp.Damage(50f);
            // At 7.8 s E is still refused and the message shows a second later; one more second
            // brings the rest prompt back.
            Assert.Contains("Neda sa", Do("run 7.8", "press E", "run 1", "screen"));
            Assert.Contains("E - oddychnut", Do("run 1", "screen"));
            // Rest takes 4 s: at 3.7 s health is still 50 with the count at 1, and at 4.1 s it is
            // 100.
            Do("press E", "run 3.7");
            Assert.Equal(50f, Hp.Current);
            Assert.Contains("Oddych... 1", Screen());
            Do("run 0.4");
            Assert.Equal(100f, Hp.Current);
        }
    }
}
