/*
 * Runs the in-game clock and sky. Each frame Update advances a seconds-of-day counter scaled by
 * speed and wraps it at midnight into a day count. From that one value it drives the clock text,
 * sun rotation and intensity, skybox exposure and rotation, ambient colour, night lights, fog, and
 * the sunrise and sunset events. The isDark flag records which half of the cycle last ran, so
 * lights, fog and events switch only on a transition. The same Update ticks an auto-save timer,
 * and Sleep, quitting and pausing also save through SaveSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UMA;

namespace BuildingCraftingAndSurvivalSystem
{
    public class DayNightManager : MonoBehaviour
    {
        // ─── Time settings ────────────────────────────────────────────────────
        public int speed = 128;
        public float sunRiseHour = 6;
        public float sunSetHour = 21;
        public bool sunRotateDuringTheDay = true;

        /// <summary>
        /// Seconds since midnight, kept below 86400 by the wrap in ChangeTime; the hour settings
        /// are multiplied by 3600 to compare against it.
        /// </summary>
        [HideInInspector] public float time;
        public TimeSpan currenttime;
        public Transform SunTransform;
        public Light Sun;
        public Text timetext;
        public Text daytext;

        [HideInInspector] public int day;
        float intensity;
        public Color ambienceColorNight;
        public static DayNightManager Instance;

        public Material skyboxMaterial;

        /// <summary>
        /// Starts false, so a game that begins at night runs the sunset handling on its first
        /// frame, while one that begins in daylight raises no sunrise event.
        /// </summary>
        public bool isDark;
        public List<Light> lights;
        public ParticleSystem fog;
        [Range(0, 100)]
        public int posibilityForAtNight;

        // ─── Auto Save ────────────────────────────────────────────────────────
        [Header("Auto Save")]
        public float autoSaveInterval = 10f;
        private float _autoSaveTimer = 0f;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            skyboxMaterial.SetFloat("_Exposure", 1f);
            RenderSettings.ambientIntensity = 1;

            // Only set fresh start values when no save exists
            if (!SaveSystem.Instance.HasSave())
            {
                // 32400 seconds is 09:00.
                time = 32400f;
                day = 0;
            }

            daytext.text = "DAY " + day;

            // Walking backwards lets RemoveAt drop null entries without skipping the element that
            // shifts into the freed index; ChangeTime later sets enabled on every entry without a
            // null check.
            for (int i = lights.Count - 1; i >= 0; i--)
            {
                if (lights[i] == null) lights.RemoveAt(i);
            }
        }

        void Update()
        {
            ChangeTime();
            TickAutoSave();
        }

        // ─── Auto Save ────────────────────────────────────────────────────────
        private void TickAutoSave()
        {
            _autoSaveTimer += Time.deltaTime;

            if (_autoSaveTimer >= autoSaveInterval)
            {
                // Resetting to zero rather than subtracting the interval drops any overshoot, so
                // each save comes slightly later than an exact multiple of the interval.
                _autoSaveTimer = 0f;
                SaveSystem.Instance?.Save();
            }
        }

        private void OnApplicationQuit()
        {
            SaveSystem.Instance?.Save();
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
                SaveSystem.Instance?.Save();
        }

        public void Sleep()
        {
            // Between midnight and sunrise the day has already advanced;
            // at any other time sleeping skips to the next morning
            if (time <= 0f || time >= 3600f * sunRiseHour)
                day++;

            // Landing exactly on sunrise puts the next ChangeTime frame just past it, so the day
            // branch turns the lights off and raises the sunrise event if it was dark.
            time = 3600f * sunRiseHour;
            daytext.text = "DAY " + day;

            // Always save immediately after a meaningful time jump
            SaveSystem.Instance?.Save();
        }

        // ─── Main Time / Sky Loop ─────────────────────────────────────────────
        public void ChangeTime()
        {
            time += Time.deltaTime * speed;
            // Reaching midnight wraps time to zero and counts one day, so the day counter rises
            // exactly once per cycle and the clock never reads 24:00.
            if (time >= 86400)
            {
                day++;
                time = 0;
                daytext.text = "DAY " + day;
            }

            currenttime = TimeSpan.FromSeconds(time);
            // Because time stays below 86400, the TimeSpan string has no days part and splits into
            // hours, minutes and seconds; for example, 34200 gives "09:30:00".
            string[] timeParts = currenttime.ToString().Split(new char[] { ':' });

            _minutes = Convert.ToInt32(timeParts[1]);
            _hour = Convert.ToInt32(timeParts[0]);

            timetext.text = timeParts[0] + ":" + timeParts[1];
            if (sunRotateDuringTheDay)
                SunTransform.rotation = Quaternion.Euler(new Vector3(((time - 21600) / 86400) * 360, 0, 0));

            // Both branches equal 1 + |time − 43200| / 43200: 1 at noon, 2 at midnight and 1.5 at
            // 06:00, so the sun intensity below runs from 2 at noon down to 1 at midnight.
            intensity = time > 43200 ? 1 - ((43200 - time) / 43200) : 1 - ((43200 - time) / 43200) * -1;

            Sun.intensity = 3 - intensity;

            float currentRotation = RenderSettings.skybox.GetFloat("_Rotation");
            // The skybox turns by Time.deltaTime each frame, independent of speed.
            RenderSettings.skybox.SetFloat("_Rotation", currentRotation + Time.deltaTime);

            skyboxMaterial.SetFloat("_Exposure", CalculateExposure(time));

            if (time < sunRiseHour * 3600 || time > sunSetHour * 3600)
            {
                // Lerping 2% toward the target each frame makes the fade rate depend on frame
                // rate.
                RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, ambienceColorNight, 0.02f);

                if (!isDark)
                {
                    for (int i = 0; i < lights.Count; i++)
                        lights[i].enabled = true;

                    isDark = true;

                    // The integer Random.Range returns 0..99, so a posibilityForAtNight of 0 never
                    // starts fog and 100 always does; the roll happens once per nightfall.
                    if (UnityEngine.Random.Range(0, 100) < posibilityForAtNight)
                        fog.Play();
                    else
                        fog.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

                    EventToInvokeWhenSunSet?.Invoke();
                }
            }
            else
            {
                RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, Color.white, 0.02f);
                if (isDark)
                {
                    isDark = false;

                    for (int i = 0; i < lights.Count; i++)
                        lights[i].enabled = false;

                    fog.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                    EventToInvokeWhenSunRise?.Invoke();
                }
            }
        }

        float CalculateExposure(float time)
        {
            // With sunrise 6 and sunset 21 the midpoint is 13.5, so exposure ramps 0→1 from 6.0 to
            // 9.5 h, holds from 9.5 to 17.5 h, and ramps 1→0 from 17.5 to 21 h; at 7.75 h
            // InverseLerp gives 0.5.
            time = time / 3600;
            if (time < sunRiseHour || time > sunSetHour)
            {
                return 0;
            }
            float midPoint = (sunRiseHour + sunSetHour) / 2;
            float sunPlusOfset = midPoint + 4;
            float sunMinusOfset = midPoint - 4;

            if (time <= sunMinusOfset)
            {
                return Mathf.Lerp(0, 1, Mathf.InverseLerp(sunRiseHour, sunMinusOfset, time));
            }
            else if (time >= sunPlusOfset)
            {
                return Mathf.Lerp(1, 0, Mathf.InverseLerp(sunPlusOfset, sunSetHour, time));
            }
            else
            {
                // In the middle band the material's current value is returned, so exposure holds
                // whatever the morning ramp or Start last set.
                return skyboxMaterial.GetFloat("_Exposure");
            }
        }

        public UnityEvent EventToInvokeWhenSunRise;
        public UnityEvent EventToInvokeWhenSunSet;

        private int _hour = 0;
        private int _minutes = 0;
    }
}
