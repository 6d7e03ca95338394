/*
 * Runs a repeating cycle in which a countdown ends in a spawn on MamBuilding, followed by a timed
 * stay, driven by Tick being called every frame. The first Tick finds the button and panel
 * controls, loads config row 0, and resets. Each later Tick checks the deadline, lets GenTimes
 * switch phases, and refreshes the timer text or slider. The cycle waits in state 3 from the
 * moment the spawn is found until MamBuilding reports its end. Each countdown is longer than the
 * one before it.
 */
using UnityEngine;
using UnityEngine.UI;
using Hotfix.TABLES;

namespace Hotfix
{
    public class MamUI : AnimateUIBase
    {
        private GameObject mainIText;
        private Text mainText;
        private Slider mainSlider;

        private Text counterNameText;
        private Text counterText;

        /// <summary>
        /// 0 is init or end, 1 is counting down to a spawn, 2 is spawned with the stay slider
        /// running, and 3 is found, waiting for MamBuilding.IsEnd. Only states below 3 look at
        /// nextTime.
        /// </summary>
        private int state = 0;
        private float startSpawn;
        private int spawnCount = 0;
        private float nextTime, waitTime;
        private config_mam config_mam;

        /// <summary>
        /// Moves one phase forward. From 0 or 2 it starts a countdown and stops the building, and
        /// from 1 it spawns and starts the stay timer. In state 3 it changes nothing.
        /// </summary>
        private void GenTimes()
        {
            if (state == 0 || state == 2) // Init or End
            {
                startSpawn = Time.time;
                // With firstTime 60 and addTime 30, successive countdowns last 60, 90, 120
                // seconds.
                waitTime = config_mam.firstTime + config_mam.addTime * spawnCount;
                nextTime = startSpawn + waitTime;

                mainIText.SetActive(false);
                mainText.gameObject.SetActive(true);
                mainSlider.gameObject.SetActive(false);
                Main.mainCanvasInst.UpdateMamAnim(false);

                state = 1;
                // Incremented after computing waitTime, so the first countdown uses spawnCount 0.
                spawnCount++;
                MamBuilding.StopMove();
            }
            else if (state == 1) // Wait
            {
                startSpawn = Time.time;
                waitTime = config_mam.stayTime;
                nextTime = startSpawn + waitTime;

                mainIText.SetActive(true);
                mainText.gameObject.SetActive(false);
                mainSlider.gameObject.SetActive(true);
                Main.mainCanvasInst.UpdateMamAnim(true);

                MamBuilding.SpawnMam();

                state = 2;
            }
        }

        /// <summary>
        /// Forcing state 0 makes GenTimes start a countdown. spawnCount is not cleared, so the
        /// length keeps growing across resets.
        /// </summary>
        public void DoReset()
        {
            state = 0;
            GenTimes();
        }

        public void Tick()
        {
            // An unset mainIText marks the first Tick. The lookups run once, and that Tick does no
            // timer work.
            if (!mainIText)
            {
                config_mam = config_mam.Tabs[0];

                Transform mainUIBtn = Main.mainCanvasInst.transform.Find("UpPanel/MamUIBtn");
                mainIText = mainUIBtn.Find("Time/IText").gameObject;
                mainIText.GetComponent<Text>().text = UserDef.GetTextStringByID(12803);
                mainText = mainUIBtn.Find("Time/Text").GetComponent<Text>();
                mainSlider = mainUIBtn.transform.Find("Slider").GetComponent<Slider>();

                transform.Find("bg/Image/Des").GetComponent<Text>().text = UserDef.GetTextStringByIDParseN(12801);
                transform.Find("bg/Title").GetComponent<Text>().text = UserDef.GetTextStringByIDParseN(12803);
                counterNameText = transform.Find("bg/Counter").GetComponent<Text>();
                counterText = counterNameText.transform.Find("Text").GetComponent<Text>();
                transform.Find("bg/Image/Text").GetComponent<Text>().text = UserDef.GetTextStringByID(12805);

                DoReset();
            }
            else if (state < 3)
            {
                // When the deadline passes, a finished countdown spawns (1 to 2), and a stay that
                // ends unfound goes back to a countdown (2 to 1).
                if (Time.time >= nextTime)
                {
                    GenTimes();
                }

                if (state == 1)
                {
                    // The +1 makes the shown seconds round up. With 4.3 s left it shows 5, and
                    // with 0.2 s left it still shows 1.
                    mainText.text = TimeTool.SecondsToTimeString((int)(nextTime - Time.time + 1));

                    // The panel's own counter is only written while the panel is shown; the button
                    // timer always updates.
                    if (gameObject.activeSelf)
                    {
                        counterNameText.text = UserDef.GetTextStringByID(12802);
                        counterText.text = TimeTool.SecondsToTimeString((int)(nextTime - Time.time + 1));
                    }
                }
                else if (state == 2)
                {
                    // Being found ends the stay early. State 3 then freezes the timers until the
                    // building reports its end.
                    if (MamBuilding.IsFinded)
                    {
                        state = 3;
                        mainSlider.gameObject.SetActive(false);
                        return;
                    }
                    // Runs from 1 down to 0 as the stay time elapses; waitTime is stayTime, so a
                    // zero stayTime divides by zero.
                    mainSlider.value = (nextTime - Time.time) / waitTime;

                    if (gameObject.activeSelf)
                    {
                        counterNameText.text = UserDef.GetTextStringByID(12803);
                        counterText.text = "";
                    }
                }
            }
            else if (state == 3)
            {
                if (MamBuilding.IsEnd)
                {
                    // Passing through state 0 makes GenTimes start the next, longer countdown.
                    state = 0;
                    GenTimes();
                }
            }
        }
    }
}
