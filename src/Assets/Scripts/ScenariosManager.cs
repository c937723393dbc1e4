/*
 * Plays scenarios, which are ordered text-and-image frames grouped by section and read from the
 * Resources JSON "Configuration/scenarios" when the manager is built. OpenScenario shows the
 * modal, keeps the frames for the chosen section and starts a timer. The owner must call Update
 * every frame for that timer to advance. NextFrame and PrevFrame move a 1-based position through
 * those frames. Past the last frame, NextFrame raises OnWatched with the elapsed time and the
 * points earned. CloseScenario hides the modal and resets the position, the timer and the current
 * frame through ScenarioEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Scenarios;
using System;
using System.IO;

namespace Assets.Scripts
{
    public delegate void OnScenarioWatched(ScenarioWatchedArgs args);

    public class ScenariosManager
    {
        private JsonLoader Data;
        private GuiManager GuiManager;
        private Sprite Sprite;

        private bool Active = false;
        /// <summary>
        /// This position is 1-based, and SwitchFrame reads index position minus one. OpenScenario
        /// does not reset it, so a scenario resumes where the previous one stopped unless
        /// ScenarioEnd or CloseScenario ran first.
        /// </summary>
        private int ActivePosition = 1;
        private float TimeSeconds = 0;
        private Frame ActiveFrame;
        private Image FrameImage;
        private Text FrameText;
        private List<Frame> ActiveFrames;
        private int ActiveSection;

        public event OnScenarioWatched OnWatched;

        public ScenariosManager(GuiManager guiManager)
        {
            this.GuiManager = guiManager;
            this.LoadJson();
        }

        public void Update()
        {
            if (Active)
            {
                TimeSeconds += Time.deltaTime;
            }
        }

        private Sprite LoadSprite(int section, int frame)
        {
            // Section 2, frame 5 loads "Scenes/2/5", and the shared Sprite field is overwritten on
            // every call.
            Sprite = Resources.Load<Sprite>("Scenes/" + section + "/" + frame);

            return Sprite;
        }

        private void LoadJson()
        {
            try
            {
                var textFile = Resources.Load("Configuration/scenarios") as TextAsset;
                var str = textFile.ToString();
                this.Data = JsonUtility.FromJson<JsonLoader>(str);
            } catch (Exception e) {
                // On any failure, such as a missing asset, Data stays null; ExistsForLevel then
                // returns false and OpenScenario does nothing.
                Debug.Log("Exc:" + e.Message + " File:" + e.ToString());
            }
        }

        public bool ExistsForLevel(int level)
        {
            if (Data != null)
            {
                return Data.scenarios.Where(item => item.section == level).Count() > 0;
            }
            return false;
        }

        public void OpenScenario(int section)
        {
            try
            {
                if (Data != null)
                {
                    ActiveSection = section;

                    GuiManager.SwitchScenariosModal(true);

                    Active = true;
                    TimeSeconds = 0;

                    // The lookups by child path are cached after the first open and reused
                    // afterwards.
                    if (FrameImage == null)
                    {
                        FrameImage = GuiManager.GetScenariosModal().transform.Find("Panel/Image").gameObject.GetComponent<Image>();
                    }
                    if (FrameText == null)
                    {
                        FrameText = GuiManager.GetScenariosModal().transform.Find("Panel/PanelText/Text").gameObject.GetComponent<Text>();
                    }

                    this.ActiveFrames = Data.scenarios.Where(item => item.section == section).ToList();
                    SwitchFrame(ActivePosition);
                }
            } catch (Exception e)
            {
                Debug.LogWarning("[SCENARIO] Open exception: " + e.ToString());
            }
        }

        private void SwitchFrame(int frame)
        {
            Debug.Log("Try to load frame" + frame);
            ActiveFrame = ActiveFrames.ElementAt(frame - 1);
            FrameText.text = ActiveFrame.text;
            // The frame's image string must parse as an int, or int.Parse throws.
            FrameImage.sprite = LoadSprite(ActiveSection, int.Parse(ActiveFrame.image));
        }

        public void NextFrame()
        {
            // At the last frame the position stays put, and each further call raises OnWatched
            // again.
            if (ActivePosition < this.ActiveFrames.Count)
            {
                ActivePosition++;
                SwitchFrame(ActivePosition);
            }
            else
            {
                Debug.Log("FINISHED in " + TimeSeconds);
                if (OnWatched != null && ActiveFrame != null)
                {
                    this.OnWatched(new ScenarioWatchedArgs(this.ActiveSection, this.TimeSeconds, this.ActivePosition, this.ActiveFrame, CalculatePoints()));
                }
            }
        }

        private int CalculatePoints()
        {
            // For example, 6 seconds over 4 frames gives 6/12 = 0.5, so a last frame worth 10
            // points scores 5; 40 seconds gives about 3.33, which is above 3 and so becomes 1.
            float multiplier = TimeSeconds / (this.ActivePosition * 3);
            if (multiplier > 3)
            {
                multiplier = 1;
            }

            if (ActiveFrame.points > 0)
            {
                return Mathf.RoundToInt(ActiveFrame.points * multiplier);
            }
            else
            {
                return 0;
            }
        }

        public void ScenarioEnd()
        {
            // ActiveFrames and ActiveSection are kept, and only the position, the timer and the
            // current frame are reset.
            this.ActivePosition = 1;
            this.Active = false;
            this.TimeSeconds = 0;
            this.ActiveFrame = null;
        }

        public void PrevFrame()
        {
            if (ActivePosition > 1)
            {
                ActivePosition--;
                SwitchFrame(ActivePosition);
            }
        }

        public void CloseScenario()
        {
            GuiManager.SwitchScenariosModal(false);
            this.ScenarioEnd();
        }
    }
}

namespace Assets.Scripts.Scenarios
{
    /// <summary>
    /// Matches a top-level JSON object whose "scenarios" array holds every frame of every section.
    /// </summary>
    [Serializable]
    class JsonLoader
    {
        public List<Frame> scenarios = new List<Frame>();
    }

    [Serializable]
    public class Frame
    {
        public string text;
        public string image;
        public int section;
        public int points;
        public string cite;
    }

    /// <summary>
    /// The constructor takes the seconds before activePosition, which is not the order the fields
    /// are declared in.
    /// </summary>
    public class ScenarioWatchedArgs
    {
        public int Section;
        public int ActivePosition;
        public float Time;
        public Frame Frame;
        public int Points;

        public ScenarioWatchedArgs(int section, float seconds, int activePosition, Frame frame, int points)
        {
            this.Section = section;
            this.Time = seconds;
            this.Frame = frame;
            this.ActivePosition = activePosition;
            this.Points = points;
        }
    }
}
