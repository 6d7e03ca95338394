/*
 * Counts down a number of seconds once Start is called. Each Update subtracts Time.deltaTime and
 * raises Tick with timerKey and the remaining time; at zero or below it stops, sets isRemoved and
 * raises Tick_TimeOver once. Stop and Continue pause and resume, ResetTriggerTime rearms it with a
 * new duration, and OnApplicationPause and AddTime shift the remaining time. The owner must call
 * Update every frame.
 */
using UnityEngine;

public class Timer
{
    private bool b_Tricking = false;
    private float f_CurTime;
    public string timerKey;
    //执行中
    public event EventHandler Tick;
    //执行结束时
    public event EventHandlerTimeOver Tick_TimeOver;

    public bool isRemoved = false;

    //构造函数
    public Timer(float second,
    EventHandler eventHandler,
    EventHandlerTimeOver eventHandlerTimeOver)
    {
        this.f_CurTime = second;
        Tick += eventHandler;
        Tick_TimeOver += eventHandlerTimeOver;
    }

    //开始计时  
    public void Start()
    {
        b_Tricking = true;
    }

    //计时中...
    public void Update()
    {
        if (b_Tricking)
        {
            this.f_CurTime -= Time.deltaTime;
            //返回剩余时间, C# 6 语法糖
            Tick?.Invoke(timerKey, f_CurTime);
            // Tick fires before this check, so the last Tick can report a negative remainder: 0.05
            // s left and a 0.1 s frame gives -0.05.
            if (f_CurTime <= 0)
            {
                b_Tricking = false;
                isRemoved = true;
                Tick_TimeOver?.Invoke(timerKey);
            }
        }
    }

    //光子中游戏暂停
    public void OnApplicationPause(int pausedSeconds)
    {
        this.f_CurTime -= pausedSeconds;
    }

    //停止计时   
    public void Stop()
    {
        b_Tricking = false;
    }
    //继续计时
    public void Continue()
    {
        b_Tricking = true;
    }

    //重新设置时间触发点
    public void ResetTriggerTime(float second)
    {
        this.f_CurTime = second;
        b_Tricking = true;
        this.isRemoved = false;
    }

    //时间增加
    public void AddTime(float second)
    {
        this.f_CurTime += second;
    }

    //定义一系列的委托(事件发布者)
    //执行中
    public delegate void EventHandler(string timerKey, float remainTime);
    //执行结束时
    public delegate void EventHandlerTimeOver(string timerKey);

}
