/*
 * Drives the game from typed commands. The constructor resets Host to the full data path, builds
 * the scene with GameScene.Build, starts it and steps one frame. After that, Run splits each line
 * into at most three words and switches on the first. Objects are named by slash-joined paths from
 * their root object, made by PathOf. Find matches a whole path or its tail, putting visible
 * objects first. Time moves forward only through Host.Step, in steps of FrameTime seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The typed commands of the host (click, type, wait, show, quit) on the game's scene, which it
    /// builds and starts in the given data folder.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Seconds given to Host.Step per frame; wait divides its seconds by this, so wait 1 runs
        /// 10 steps.
        /// </summary>
        public const float FrameTime = 0.1f;

        public readonly GameObject Game;
        private readonly TextWriter output;

        public Commands(string dataPath, TextWriter output)
        {
            this.output = output;
            Host.Reset(Path.GetFullPath(dataPath));
            Game = GameScene.Build();
            Host.StartScene();
            Host.Step(FrameTime);
        }

        /// <summary>
        /// Runs one command line; false once the game has quit.
        /// </summary>
        public bool Run(string line)
        {
            // At most three parts: the command, a target name and the rest of the line, so text
            // for type may hold spaces. An empty line gives no words, so FirstOrDefault yields
            // null, no case matches and Run returns true.
            string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "click":
                    // Any stops at the first object for which Host.Click returns true, trying
                    // candidates in Find's visible-first order; a frame is stepped only after a
                    // click that succeeded.
                    if (Find(words[1]).Any(Host.Click))
                    {
                        Host.Step(FrameTime);
                    }
                    else
                    {
                        output.WriteLine("Can't click " + words[1]);
                    }
                    break;
                case "type":
                    // The first matching object that has an InputField, visible ones first; the
                    // text goes to the field and, if it has one, to its child label.
                    GameObject field = Find(words[1]).First(item => item.GetComponent<InputField>() != null);
                    string text = words.Length > 2 ? words[2] : string.Empty;
                    field.GetComponent<InputField>().text = text;
                    // Only fields built with a label get a child named Text (see GameScene.Field),
                    // so password fields take the text without a label.
                    Transform label = field.transform.Find("Text");
                    if (label != null)
                    {
                        label.GetComponent<Text>().text = text;
                    }
                    break;
                case "wait":
                    // Seconds are parsed with the invariant culture and rounded to whole frames:
                    // 1.5 gives 15 steps, and anything under 0.05 gives none.
                    for (int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime); frames > 0; frames--)
                    {
                        Host.Step(FrameTime);
                    }
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    // Returning false ends the caller's read loop.
                    Host.Quit();
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Prints each visible text, sprite, locked button and the sand-watch fill by its path, then
        /// each banner on screen.
        /// </summary>
        private void Show()
        {
            // Several lines can come from one object, one for each check below that it passes.
            foreach (GameObject item in Host.Objects.Where(Host.IsVisible))
            {
                Text text = item.GetComponent<Text>();
                Image image = item.GetComponent<Image>();
                Button button = item.GetComponent<Button>();
                if (text != null && text.enabled && text.text.Length > 0)
                {
                    output.WriteLine(PathOf(item) + ": " + text.text);
                }
                if (image != null && image.sprite != null)
                {
                    output.WriteLine(PathOf(item) + ": [" + image.sprite.name + "]");
                }
                // Two decimals in the invariant culture, so a fill of 0.5 prints as 0.50.
                if (item.tag == "sandwatch_fill")
                {
                    output.WriteLine(PathOf(item) + ": fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                }
                // For example, level buttons that LevelManager.UpdateLevels has closed.
                if (button != null && !button.interactable)
                {
                    output.WriteLine(PathOf(item) + ": locked");
                }
            }
            // GameScene.Build clears this list, so only banners of the current scene are listed.
            foreach (BannerView banner in BannerView.Shown)
            {
                output.WriteLine("Banner: " + banner.adUnitId);
            }
        }

        /// <summary>
        /// The objects whose path is or ends with the name, visible ones first.
        /// </summary>
        private static IEnumerable<GameObject> Find(string name)
        {
            // Matching on "/" + name stops a name from matching the end of another name: "Text"
            // matches "Warning/Text" but not "LevelLayer/LevelText". OrderBy is stable and sorts
            // false before true, so visible matches come first and keep Host.Objects order within
            // each group.
            return Host.Objects.Where(item => PathOf(item) == name || PathOf(item).EndsWith("/" + name)).OrderBy(item => !Host.IsVisible(item));
        }

        private static string PathOf(GameObject item)
        {
            Transform parent = item.transform.parent;
            // Walks up through the parents, so Puzzle under LevelLayer gives "LevelLayer/Puzzle".
            return parent == null ? item.name : PathOf(parent.gameObject) + "/" + item.name;
        }
    }
}
