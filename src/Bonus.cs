/*
 * Puts a pickup on the map that gives a buff to the first hero who touches it. The pickup is
 * created over Photon with an index into DataBase.BonusConfigs.Bonuses, so each client can set up
 * the same sprite animation. Only the server reacts to the trigger. It tells every client to play
 * the pickup feedback, adds the buff, raises OnTaken and then destroys the networked object.
 * Between pickups, Update bobs the sprite in place.
 */
using System;
using UnityEngine;

public class Bonus : MonoBehaviour
{
    #region Public Fields

    /// <summary>
    /// Raised on the server after the buff is added; BonusManager uses it to learn that its single
    /// bonus is gone.
    /// </summary>
    public Action<Bonus, Hero> OnTaken;

    public PackedSprite Sprite;
    public PhotonView NetView;

    #endregion

    #region Private Fields

    private BonusConfig _Config;

    private Transform _SpriteTM;
    private Vector3 _StartPosition;

    #endregion

    #region MonoBehaviour

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // The first instantiation value is the config index chosen by the spawner, so every client
        // resolves the same BonusConfig.
        int ID = (int)this.NetView.instantiationData[0];
        BonusConfig config = DataBase.BonusConfigs.Bonuses[ID];
        this.Init(config);
    }

    private void Init(BonusConfig config)
    {
        _Config = config;
        this.Sprite.Start();
        // The config ID also names the animation in the packed sprite; a missing animation only
        // logs a warning and leaves the sprite as it is.
        UVAnimation anim = this.Sprite.GetAnim(config.ID);
        if (anim != null)
        {
            anim.loopCycles = -1;
            this.Sprite.PlayAnim(config.ID);
        }
        else
        {
            Debug.LogWarning("Picture " + config.ID + " not found!");
        }
    }

    private void Awake()
    {
        _SpriteTM = Sprite.transform;
        // The rest position is captured once, so the bob in Update is always measured from it and
        // never drifts.
        _StartPosition = _SpriteTM.localPosition;
    }

    private void Update()
    {
        Vector3 pos = _StartPosition;
        // Adds 0.1 × (sin + 1), which runs from 0 to 0.2 above the rest z, with a period of 2π/10
        // ≈ 0.63 s.
        pos.z += 0.1f * (Mathf.Sin(10 * Time.timeSinceLevelLoad) + 1);
        _SpriteTM.localPosition = pos;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!World.IsServer)
        {
            return;
        }

        Hero hero = other.gameObject.GetComponent<Hero>();
        if (hero != null)
        {
            this.GiveBonus(hero);
            // The RPC is queued in GiveBonus before this destroy.
            PhotonNetwork.Destroy(this.gameObject);
        }
    }

    #endregion

    private void GiveBonus(Hero hero)
    {
        if (!World.IsServer)
        {
            return;
        }
        this.NetView.RPC("RPC_OnTakeBonus", PhotonTargets.All, hero.NetView.viewID);
        hero.Buffs.Server_AddBuff(this.Config.BuffID, hero, this.Config.BuffLevel);
        if (this.OnTaken != null)
        {
            this.OnTaken(this, hero);
        }
    }

    [RPC]
    public void RPC_OnTakeBonus(int viewID)
    {
        SoundManager.Play(_Config.Sound, transform.position);
        // _Config must already be set, which OnPhotonInstantiate does on each client.
        Hero hero = (Hero)Entity.GetEntity(viewID);
        hero.AddEffect(_Config.EffectID, hero.TM, true, null);

        // StringName.Count acts as the "no caption" value; the caption is shown only to the player
        // who owns the hero.
        if (_Config.Caption != StringName.Count)
        {
            if (hero.Owner != null && hero.Owner.isLocal)
            {
                CaptionEffectManager.Add(hero, CaptionEffectName.Bonus, Localization.Get(_Config.Caption));
            }
        }
    }

    public BonusConfig Config
    {
        get { return this._Config; }
    }
}
