/*
 * Centres a sprite and a text side by side on this object's x, with the order set by RightToLeft,
 * and redoes the layout whenever the text changes.
 */
using UnityEngine;

public class UIAlignSpriteTextComponent : MonoBehaviour 
{
    public SpriteText Text;
    public PackedSprite Sprite;

    public float Gap;
    public bool RightToLeft;

    private void Awake()
    {
        Text.TextChangedEvent += AlignHandler;
    }

    private void Start()
    {
        AlignHandler();
    }

    private void AlignHandler()
    {
        // The text width is multiplied by the text's x scale so it is in the same units as the
        // sprite width and Gap.
        float textWidht = Text.GetWidth(Text.text) * Text.transform.localScale.x;
        float bothWidth = Sprite.width + Gap + textWidht;

        if (RightToLeft)
        {
            // For example, sprite width 20, Gap 4 and text width 40 make 64; here the sprite
            // centre lands at 22 and the text x at 8, and the other branch mirrors these to −22
            // and −8. Both are rounded to whole units and offset by this object's local x.
            float spritePosX = 0.5f * (bothWidth - Sprite.width);

            Vector3 sTM = Sprite.transform.localPosition;
            sTM.x = Mathf.RoundToInt(spritePosX) + transform.localPosition.x;
            Sprite.transform.localPosition = sTM;

            float textPosX = spritePosX - Gap - 0.5f * Sprite.width;
            Vector3 tTM = Text.transform.localPosition;
            tTM.x = Mathf.RoundToInt(textPosX) + transform.localPosition.x;
            Text.transform.localPosition = tTM;

        }
        else
        {
            float spritePosX = -0.5f * (bothWidth - Sprite.width);

            Vector3 sTM = Sprite.transform.localPosition;
            sTM.x = Mathf.RoundToInt(spritePosX) + transform.localPosition.x;
            Sprite.transform.localPosition = sTM;

            float textPosX = spritePosX + 0.5f * Sprite.width + Gap;
            Vector3 tTM = Text.transform.localPosition;
            tTM.x = Mathf.RoundToInt(textPosX) + transform.localPosition.x;
            Text.transform.localPosition = tTM;
        }
    }
}
