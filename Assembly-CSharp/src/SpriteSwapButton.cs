/*
 * Button derived from EffectButton that can show a disabled look without changing interactable.
 * The interactableColor setter swaps the image, icon and sprite state between a normal set and a
 * disabled set. OnPointerClick plays the pressed effect unless a subclass clears
 * playDefaultPressedEffect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 切换按钮
/// </summary>
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]
public class SpriteSwapButton : EffectButton
{
    private Sprite normalSprite;
    private SpriteState normalState;
    private SpriteState disabledState;

    public bool interactableColor
    {
        set
        {
            // The normal sprite and state are captured only while normalSprite is unset, so the
            // first call must come while the normal look is showing.
            if (!normalSprite)
            {
                normalSprite = image.sprite;
                normalState = new SpriteState
                {
                    pressedSprite = spriteState.pressedSprite,
                    disabledSprite = spriteState.disabledSprite,
                };
                // 在禁用的情况下当做点击处理
                disabledState = new SpriteState
                {
                    pressedSprite = spriteState.disabledSprite,
                    disabledSprite = spriteState.disabledSprite,
                };
            }

            if (value)
            {
                if (icon != null) { icon.sprite = normalIcon; }
                image.sprite = normalSprite;
                spriteState = normalState;
            }
            else
            {
                if (icon != null) { icon.sprite = disabledIcon; }
                image.sprite = spriteState.disabledSprite;
                spriteState = disabledState;
            }
        }
    }
    /// <summary>
    /// 默认点击后处理效果
    /// </summary>
    protected bool playDefaultPressedEffect = true;

    protected override void Awake()
    {
        base.Awake();
        // Logs the object's path when no disabled sprite is set, because the disabled look depends
        // on it.
        if(spriteState.disabledSprite == null)
        {
            Debug.LogError("SpriteSwapButton: " + Coldfix.Utils.GetRoute(transform, "/") + " => 未设置【disabledSprite】");
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        if (playDefaultPressedEffect)
        {
            PlayPressedEffect();
        }
    }
}
