/*
 * EffectButton that runs the base click handling and then the pressed effect on each click.
 * interactableColor switches the normal tint between srcColor and disabledColor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]
public class ColorTintButton : EffectButton
{
    [SerializeField]
    private Color srcColor = Color.white;
    [SerializeField]
    private Color disabledColor=new Color(0.5f, 0.5f, 0.5f, 0.5f);

    public bool interactableColor {
        set
        {
            // ColorBlock is a struct, so a whole new block is assigned with every other field
            // copied from the current one; only normalColor changes.
            colors = new ColorBlock
            {
                normalColor = value ? srcColor : disabledColor,
                highlightedColor = colors.highlightedColor,
                pressedColor = colors.pressedColor,
                selectedColor = colors.selectedColor,
                disabledColor = colors.disabledColor,
                colorMultiplier = colors.colorMultiplier,
                fadeDuration = colors.fadeDuration
            };
        }
    }

    /// <summary>
    /// Subclasses can set this to false to skip PlayPressedEffect after the base click handling.
    /// </summary>
    protected bool playDefaultPressedEffect = true;
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        if(playDefaultPressedEffect)
            PlayPressedEffect();
    }
}
