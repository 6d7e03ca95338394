/*
 * SpriteSwapButton subclass that repeats its long-click event while held and plays the pressed
 * effect with each firing. Awake clears playDefaultPressedEffect, so the base click handler stays
 * silent and the effect comes only from OnPointerDown and Press. FixedUpdate polls nextPressTime
 * and fires again every 1/clickPerSec until pointer up, exit or disable clears isPointerDown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 长按切换图片按钮
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]
public class LongClickSSButton : SpriteSwapButton
{
    [SerializeField]
    [Range(0f, 1f)]
    private float firstInterval = 0.5f; // 第一次长按后间隔时间（秒）

    [SerializeField]
    [Range(1, 20)]
    private int clickPerSec = 10; // 每秒点击数量

    private float intervalTime
    {
        get
        {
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
        nextPressTime = Time.time + intervalTime;
        if (onLongClick != null)
        {
            onLongClick.Invoke();
        }
        PlayPressedEffect();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        if (onLongClick != null)
        {
            isPointerDown = true;
            nextPressTime = Time.time + firstInterval;
            onLongClick.Invoke();

            PlayPressedEffect();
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

        // Example: with firstInterval 0.5 and clickPerSec 10, holding for one second fires at 0
        // and then about every 0.1 s from 0.5 s on.
        if (Time.time > nextPressTime)
        {
            Press();
        }
    }
}
