using System.Reflection;
using Evmenia.Combat;
using Evmenia.Survival;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EvmeniaTests : Play
    {
        static GameObject P => GameObject.Find("Player");
        static Health Hp => P.GetComponent<Health>();
        static PlayerNeeds Needs => P.GetComponent<PlayerNeeds>();
        static PlayerInventory Inv => P.GetComponent<PlayerInventory>();
        static Animator Anim => P.GetComponentInChildren<Animator>();
        static Vector3 Pos => P.transform.position;
        static Vector3 Cam => Camera.main.transform.position;
        static Bounds B(string n) => GameObject.Find(n).GetComponent<Renderer>().bounds;
        static void Set(object o, string f, object v) =>
            o.GetType().GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);

        static void Enter(params string[] before)
        {
            Boot("Evmenia");
            Do(before);
            Do("gui Dalej", "gui Dalej", "gui Dalej", "gui Dalej", "gui Vstupit do sveta", "run 0.1");
        }

        static void Walk(string key, float s) => Do("hold " + key, "run " + s, "release " + key);

        static void Put(Vector3 at)
        {
            var cc = P.GetComponent<CharacterController>();
            cc.enabled = false;
            P.transform.position = at;
            cc.enabled = true;
        }

        // Job 24: creator steps change the body, frame it, turn, hide with F2, and "Vstupit do sveta" frees movement.
        [Fact]
        public void Creator()
        {
            Boot("Evmenia");
            Assert.Contains("label: Zaklad", Do("gui Zena", "screen"));
            float legs = B("Legs").size.y, cam = Cam.y;
            Do("gui Dalej", "slider 0 150", "run 0.1");
            Assert.True(B("Legs").size.y < legs - .05f);
            Assert.True(Cam.y < cam);
            float hair = B("Hair").size.y;
            Do("gui Dalej", "gui 3", "run 0.1");
            Assert.True(B("Hair").size.y > hair + .1f);
            Assert.InRange(Cam.z, 1f, 1.4f);
            Do("gui Dalej", "gui Priblizit oci", "run 0.1");
            Assert.InRange(Cam.z, .2f, .6f);
            Do("gui >", "run 0.1");
            float x = Cam.x;
            Assert.True(x > .02f);
            Do("mousedown right", "mouse 10 0", "mouseup right", "run 0.1");
            Assert.NotEqual(x, Cam.x, 2);
            Do("gui Dalej", "type Jana", "press F2", "run 0.1");
            string s = Screen();
            Assert.DoesNotContain("TVORBA POSTAVY", s);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Contains("field: Jana", Do("press F2", "run 0.1", "screen"));
            s = Do("gui Vstupit do sveta", "run 0.1", "screen");
            Assert.Contains("cursor: hidden Locked", s);
            Assert.Contains("F2 - tvorba postavy", s);
            Walk("W", 1);
            Assert.True(Pos.z > 1.5f);
        }

        // Job 25: camera-relative walk, sprint and jump; falling off the edge returns; animator speed, grounded, female controller.
        [Fact]
        public void Movement()
        {
            Enter("gui Zena");
            Assert.Equal("EvmeniaFemaleExploration", Anim.runtimeAnimatorController.name);
            Do("hold W", "run 1");
            Assert.InRange(Anim.GetFloat("Speed"), .4f, .46f);
            Assert.True(Anim.GetBool("Grounded"));
            Do("run 1", "release W");
            Assert.InRange(Pos.z, 4f, 4.6f);
            Assert.InRange(Pos.x, -.1f, .1f);
            float z = Pos.z;
            Do("hold LeftShift", "hold W", "run 1", "release W", "release LeftShift");
            Assert.True(Pos.z - z > 3.3f);
            Do("run 1", "press Space", "run 0.2");
            Assert.True(Pos.y > .8f);
            Assert.False(Anim.GetBool("Grounded"));
            Do("run 1");
            Walk("A", 1);
            Assert.InRange(Pos.x, -2.2f, -1.8f);
            Do("hold LeftShift", "hold W", "run 9", "release W", "release LeftShift", "run 2");
            Assert.InRange(Pos.z, 38f, 40.6f);
            Assert.InRange(Pos.y, -.3f, .3f);
        }

        // Job 26: needs drain and show; V drinks, B eats, each says so or that there is none.
        [Fact]
        public void NeedsJob()
        {
            Enter();
            Assert.Contains("box: VODA  100 / 100 / texture: 208x4 / box: JEDLO  100 / 100", Screen());
            Do("run 14");
            Assert.Matches(@"VODA  99 / 100 / texture: 20[0-6]x4 / box: JEDLO  99 / 100 / texture: 20[0-6]x4", Screen());
            Assert.Contains("Smad bol doplneny", Do("press V", "screen"));
            Assert.Contains("VODA  100 / 100", Screen());
            Assert.Contains("V inventari nemas vodu", Do("press V", "screen"));
            Assert.Contains("Zjedol si jablko", Do("press B", "screen"));
            Assert.Contains("JEDLO  100 / 100", Screen());
            Do("press B", "press B");
            Assert.Empty(Inv.loot);
            Assert.Contains("V inventari nemas jedlo", Do("press B", "screen"));
        }
    }
}
