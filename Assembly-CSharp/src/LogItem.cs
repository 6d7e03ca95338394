/// <summary>
/// One line shown by ScreenLogPrinter until Time.time reaches endtime.
/// </summary>
public class LogItem
{
    public float endtime;
    public string txt;
}
