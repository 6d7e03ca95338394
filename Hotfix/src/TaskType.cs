namespace Hotfix
{
    /// <summary>
    /// config_task.taskType, the number callers pass to TaskManager.CheckTask.
    /// </summary>
    public enum TaskType
    {
        UpMap = 0,                  //升级地图
        CreateBuilding = 1,         //建造建筑
        BuildingLevelUp = 2,        //建筑升级
        BuildingOutPut = 3,         //升级效率
        BuildingStaffNum = 4,       //岗位数量
        BuildingStaffLevel = 5,     //员工等级
    }
}
