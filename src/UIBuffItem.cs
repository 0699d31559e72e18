/*
 * Draws one buff icon with a cooldown overlay driven by the buff's timer.
 */
using Rpg.Behavior;
using UnityEngine;

public class UIBuffItem : MonoBehaviour
{
    #region Public Exposed To Editor
    public PackedSprite _Picture;

    public SimpleSprite Cooldown;
#endregion Public Exposed To Editor

    #region Private Vars
    private Buff _Buff;
    #endregion Private Vars

    #region Public Funcs
    public void Setup(Buff buff)
    {
        _Buff = buff;
        _Picture.Start();
        bool hasAnim = _Picture.GetAnim(_Buff.BuffConfig.PictureName) != null;
        if (hasAnim)
        {
            _Picture.PlayAnim(_Buff.BuffConfig.PictureName);
        }
        else
        {
            Debug.Log("Picture " + _Buff.BuffConfig.PictureName + " not found!");
        }
    }

    /// <summary>
    /// Changes only the picture, to the given config; the tracked buff stays the same.
    /// </summary>
    public void OnItemUpdate(BuffConfig buff)
    {
        bool hasAnim = _Picture.GetAnim(buff.PictureName) != null;
        if (hasAnim)
        {
            _Picture.PlayAnim(buff.PictureName);
        }
        else
        {
            Debug.LogWarning("Picture " + buff.PictureName + " not found!");
        }
    }

    void Update()
    {
        // The shader cutoff is set to 1 minus the relative time every frame, so a relative time of
        // 0.25 gives a cutoff of 0.75. Buffs without a temporary behaviour leave the overlay
        // untouched.
        if (_Buff != null && _Buff.TemporaryBehavior != null)
            Cooldown.renderer.material.SetFloat("_Cutoff", 1 - _Buff.TemporaryBehavior.RelativeTime);
    }
    #endregion Public Funcs

}
