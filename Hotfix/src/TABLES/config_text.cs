/*
 * Loads the rows of the config_text table into Tabs by row index and into dicTabs by id. Text and
 * title come from columns named after the current AppConfig language.
 */
using System.Text;
using System.Collections.Generic;

namespace Hotfix.TABLES
{
    //!表名称
    public class config_text
    {
        //表名称
        public const string TabName = "config_text";

        //id
        public readonly uint id;
        //文字
        public readonly string text;
        //title
        public readonly string title;
        //解释
        public readonly string explanation;

        public static config_text[] Tabs;

        public config_text(TabReader tr, int idx)
        {
            this.id = tr.GetItemUInt32(idx, "id");
			// Column names are built as text_<language>, so the language at languageId must match
			// a column suffix; explanation has no suffix.
			string language = AppConfig.languages[AppConfig.languageId];
			text = tr.GetString(idx, "text_" + language);
			title = tr.GetString(idx, "title_" + language);
			explanation = tr.GetString(idx, "explanation");
        }
        public static void Load(TabReader tr)
        {
            Tabs = new config_text[tr.recordCount];
            for (int i = 0; i < tr.recordCount; ++i)
            {
                Tabs[i] = new config_text(tr, i);
                // Dictionary.Add throws if an id repeats, whether in this table or left over from
                // an earlier Load.
                dicTabs.Add(Tabs[i].id, Tabs[i]);
            }
        }

        public static Dictionary<uint,config_text> dicTabs = new Dictionary<uint, config_text>();
    }
}
