/*
 * Button derived from ColorTintButton that repeats its long-click event while held. OnPointerDown
 * fires the event once and arms a timer. FixedUpdate then calls Press whenever Time.time passes
 * nextPressTime, and Press fires again and re-arms at 1/clickPerSec. Pointer up, pointer exit and
 * disabling all clear isPointerDown, which ends the repeats.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 长按CT按钮
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]
public class LongClickCTButton : ColorTintButton
{
    [SerializeField]
    [Range(0.5f, 1f)]
    private float firstInterval = 0.5f; // 第一次长按后间隔时间（秒）

    [SerializeField]
    [Range(1, 20)]
    private int clickPerSec = 10; // 每秒点击数量

    private float intervalTime
    {
        get
        {
            // With clickPerSec 10 this is 0.1 s; the Inspector range of 1 to 20 keeps it between 1
            // s and 0.05 s.
            return 1f / clickPerSec;
        }
    }


    [SerializeField]
    private ButtonClickedEvent _onLongClick;
    public ButtonClickedEvent onLongClick
    {
        get { return _onLongClick; }
        set { _onLongClick = value; }
    }

    private float nextPressTime;
    private bool isPointerDown;

    protected override void Awake()
    {
        base.Awake();

        playDefaultPressedEffect = false;
    }

    private void Press()
    {
        // Measured from the current time, so a late poll pushes every later repeat back.
        nextPressTime = Time.time + intervalTime;
        if (onLongClick != null)
        {
            onLongClick.Invoke();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        // With no event object assigned, pressing starts no repeats.
        if (onLongClick != null)
        {
            isPointerDown = true;
            nextPressTime = Time.time + firstInterval;
            onLongClick.Invoke();
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        isPointerDown = false;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        isPointerDown = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        isPointerDown = false;
    }

    void FixedUpdate()
    {
        if (!isPointerDown)
            return;

        if (Time.time > nextPressTime)
        {
            Press();
        }
    }
}
