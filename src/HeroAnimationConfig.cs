using System;

[Serializable]
public class HeroAnimationConfig
{
    /// <summary>
    /// Type of the hero.
    /// </summary>
    public HeroType HeroType;

    /// <summary>
    /// The shoot position delay.
    /// </summary>
    public float ShootPositionDelay;

    /// <summary>
    /// The idle frame rate.
    /// </summary>
    public float IdleFrameRate;

    /// <summary>
    /// The walk frame rate.
    /// </summary>
    public float WalkTransitionFrameRate;

    /// <summary>
    /// The shoot frame rate.
    /// </summary>
    public float ShootTorsoFrameRate;

    /// <summary>
    /// The walk torso frame rate.
    /// </summary>
    public float WalkTorsoFrameRate;

    /// <summary>
    /// The walk lers frame rate.
    /// </summary>
    public float WalkLersFrameRate;

    /// <summary>
    /// The walk legs stop frame1.
    /// </summary>
    public int WalkLegsStopFrame1;

    /// <summary>
    /// The walk legs stop frame2.
    /// </summary>
    public int WalkLegsStopFrame2;

    /// <summary>
    /// The step speed.
    /// </summary>
    public float StepSize = 35;
}
