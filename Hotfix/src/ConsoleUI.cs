/*
 * Builds a debug console panel whose dropdowns and buttons change player data and game state
 * directly. _Start fills each dropdown from an enum or a config table and wires each button to a
 * handler. The handlers read the dropdowns' current selection at click time, so nothing is cached
 * between clicks. Currency and money-unit choices are read back by parsing the dropdown caption
 * into the enum, which works because the options were built from the same enum names. Card and map
 * choices become 1-based ids by adding one to the dropdown index.
 */
using System;
using UnityEngine;
using Random = System.Random;

namespace Hotfix
{
    public class ConsoleUI : AnimateUIBase
    {
        UnityEngine.UI.Dropdown CurrencyDropdown;
        UnityEngine.UI.Dropdown MoneyUnitDropdown;
        UnityEngine.UI.Dropdown CardIdDropdown;
        
        UnityEngine.UI.Dropdown timeScaleDropdown;
        UnityEngine.UI.Dropdown LoadMapDropdown;

        protected override void _Start()
        {
            CurrencyDropdown = transform.Find("TopItem/CurrencyDropdown").GetComponent<UnityEngine.UI.Dropdown>();
            // Only the first two CurrencyType values become options. Option i is labelled with the
            // enum name for i, which OnAddCurrency later parses back.
            var n = 2;
            for (int i = 0; i < n; ++i)
            {
                var optionData = new UnityEngine.UI.Dropdown.OptionData(((CurrencyType)i).ToString());
                CurrencyDropdown.options.Add(optionData);
            }

            CurrencyDropdown.value = -1;
            
            
            MoneyUnitDropdown = transform.Find("TopItem/MoneyUnitDropdown").GetComponent<UnityEngine.UI.Dropdown>();
             // Lists 56 MoneyUnitType values in enum order. The parsed unit's integer value is
             // what OnAddCurrency uses as a power of 1000 for diamonds.
             n = 56;
            for (int i = 0; i < n; ++i)
            {
                var optionData = new UnityEngine.UI.Dropdown.OptionData(((MoneyUnitType)i).ToString());
                MoneyUnitDropdown.options.Add(optionData);
            }
            MoneyUnitDropdown.value = -1;

            // The three fixed buttons add 100, 10 and 1 of the selected currency in the selected
            // unit.
            transform.Find("TopItem/Add").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                OnAddCurrency(100);
            });            
            transform.Find("TopItem/Add (1)").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                OnAddCurrency(10);
            });            
            transform.Find("TopItem/Add (2)").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                OnAddCurrency(1);
            });
            
            transform.Find("TopItem/Add (+)").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                // Empty or non-numeric input adds nothing.
                if (float.TryParse(transform.Find("TopItem/InputField").GetComponent<UnityEngine.UI.InputField>().text, out float value))
                    OnAddCurrency(value);
            });
            
            
            
            
            CardIdDropdown = transform.Find("TopItem/CardIdDropdown").GetComponent<UnityEngine.UI.Dropdown>();
            // n starts at 1 so each label begins with the card's 1-based position, e.g. the first
            // config row shows "1 <name>". The add buttons pass value + 1 to match that numbering.
            for (n = 1; n <= TABLES.config_cards.Tabs.Length; ++n)
            {
                var optionData = new UnityEngine.UI.Dropdown.OptionData($"{n} {TABLES.config_cards.Tabs[n - 1].name}");
                CardIdDropdown.options.Add(optionData);
            }

            CardIdDropdown.value = -1;


            transform.Find("TopItem/CardsAdd").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                OnAddCard(CardIdDropdown.value+1,50);
            });
            
            transform.Find("TopItem/CardAdd+").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                // Convert.ToInt32 throws a FormatException on text that is not an integer, so the
                // card field must hold a whole number.
                OnAddCard(CardIdDropdown.value + 1, Convert.ToInt32(transform.Find("TopItem/CardInputField").GetComponent<UnityEngine.UI.InputField>().text));
            });
            
            transform.Find("TopItem/CardAdd-").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                // Only lowers a level that is above zero, so a level never goes negative through
                // this button.
                if (UserDataHelper.User.cardInfos[CardIdDropdown.value].level > 0)
                {
                    UserDataHelper.User.cardInfos[CardIdDropdown.value].level--;
                }
            });

            transform.Find("TopItem/CardClear").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                // Resets every card entry's level and count to zero. The list keeps its length.
                for (int i = 0; i < UserDataHelper.User.cardInfos.Count; ++i)
                {
                    UserDataHelper.User.cardInfos[i].level = 0;
                    UserDataHelper.User.cardInfos[i].count = 0;
                }
            });
            
            
            timeScaleDropdown = transform.Find("TopItem/TimesScale").GetComponent<UnityEngine.UI.Dropdown>();
            // Options are the labels "1" to "10". The set button parses the caption back into a
            // float, so choosing "3" sets Time.timeScale to 3.
            for (n = 0; n < 10; ++n)
            {
                var optionData = new UnityEngine.UI.Dropdown.OptionData((n+1).ToString());
                timeScaleDropdown.options.Add(optionData);
            }
            timeScaleDropdown.value = -1;

            transform.Find("TopItem/TimeScaleSet").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                OnSetTimeScale(Convert.ToSingle(timeScaleDropdown.captionText.text));
            });
            
            
            
            
             LoadMapDropdown = transform.Find("TopItem/LoadMapDropdown").GetComponent<UnityEngine.UI.Dropdown>();
            for (n = 0; n < TABLES.config_map.Tabs.Length; ++n)
            {
                var optionData = new UnityEngine.UI.Dropdown.OptionData(TABLES.config_map.Tabs[n].name);
                LoadMapDropdown.options.Add(optionData);
            }

            // Preselects the second map. The load button sends value + 1, so this default loads
            // map 2.
            LoadMapDropdown.value = 1;

            transform.Find("TopItem/LoadMap").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                LoadMap(LoadMapDropdown.value+1);
            });
            
        }
        void OnAddCurrency(float value)
        {
            // Enum.Parse throws if the caption is not an enum name. This cannot happen with the
            // options built in _Start.
            CurrencyType currencyTp = (CurrencyType)System.Enum.Parse(typeof(CurrencyType), CurrencyDropdown.captionText.text);
            MoneyUnitType moneyUnitTp = (MoneyUnitType)System.Enum.Parse(typeof(MoneyUnitType), MoneyUnitDropdown.captionText.text);
            if (currencyTp == CurrencyType.Money)
            {
                UserDataHelper.User.AddMoney(value, moneyUnitTp);
            }
            else
            {
                // Each MoneyUnitType step is a factor of 1000, e.g. value 5 with unit 2 gives 5 *
                // 1,000,000. value is truncated to int before multiplying, and a product above
                // int.MaxValue gives int.MaxValue.
                double multiple = Math.Pow(1000, (int)moneyUnitTp);
            
                UserDataHelper.User.ChangeDiamond((int)Math.Min((int)value * multiple, int.MaxValue));
            }
        }

        /// <summary>
        /// 添加卡牌
        /// </summary>
        /// <param name="id"></param>
        /// <param name="count"></param>
        void OnAddCard(int id,int count)
        {   
            // Passes the 1-based card id, cast to uint, together with the count to
            // CardboxUI.TargetShow.
            CardboxUI.TargetShow((uint)id,count);
        }

        /// <summary>
        /// 设置游戏速度
        /// </summary>
        /// <param name="val"></param>
        void OnSetTimeScale(float val)
        {
            // Time.timeScale multiplies Unity's scaled game time, so 2 runs scaled time twice as
            // fast. Unscaled time is not affected.
            Time.timeScale = val;
        }

        /// <summary>
        /// 加载地图
        /// </summary>
        /// <param name="map"></param>
        void LoadMap(int map)
        {
            // map is the 1-based config_map position chosen in the dropdown.
            MapManager.Load(map);
        }
    }
}
