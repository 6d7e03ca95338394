/*
 * Holds the rows of the config_turntable table, each with a name, a reward type and amount, a
 * probability, a cooldown in seconds and a picture count. Load replaces Tabs with a new array
 * sized to the reader's record count and fills it by row index, so rows are found by position, not
 * by id.
 */
using System.Text;
namespace Hotfix.TABLES
{
    //!表名称
    public class config_turntable
    {
        //表名称
        public const string TabName = "config_turntable";

        //id
        public readonly uint id;
        //名字
        public readonly string name;
        //获取类型
        public readonly int getType;
        //数值
        public readonly uint number;
        //概率
        public readonly uint probability;
        //冷却时间(秒)
        public readonly uint coolTime;
        //图片数量
        public readonly int pictureNum;
        //解释
        public readonly string explanation;

        public static config_turntable[] Tabs;

        /// <summary>
        /// Reads each column of row idx by name, as signed or unsigned to match the field it fills.
        /// </summary>
        public config_turntable(TabReader tr, int idx)
        {
            //Id，注释：编号 
            this.id = tr.GetItemUInt32(idx, "id");
			
			//名字，注释：名字 
			this.name = tr.GetString(idx, "name");

			//获取类型，注释：获取类型 
			this.getType = tr.GetItemInt32(idx, "getType");
			
			//数值，注释：数值 
			this.number = tr.GetItemUInt32(idx, "number");
			
			//概率，注释：概率 
			this.probability = tr.GetItemUInt32(idx, "probability");
			
			//冷却时间(秒)，注释：(填写GetType为钻石时有效)冷却时间(秒) 
			this.coolTime = tr.GetItemUInt32(idx, "coolTime");
			
			//图片数量，注释：图片数量 
			this.pictureNum = tr.GetItemInt32(idx, "pictureNum");
			
			//解释
			this.explanation = tr.GetString(idx, "explanation");
			
        }
        public static void Load(TabReader tr)
        {
            // An empty table gives an empty array, not null.
            Tabs = new config_turntable[tr.recordCount];
            for (int i = 0; i < tr.recordCount; ++i)
            {
                Tabs[i] = new config_turntable(tr, i);
            }
        }
    }
}
