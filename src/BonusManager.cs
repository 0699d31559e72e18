/*
 * Spawns bonuses on the server and keeps at most one alive at a time. The first bonus comes
 * SpawnDelay seconds after Start, with a random position and a random config. When a hero takes
 * it, the countdown restarts at SpawnInterval. With the defaults, that is 10 s for the first bonus
 * and 20 s after each pickup. Spawning stops when the game ends.
 */
using UnityEngine;

public class BonusManager : MonoBehaviour
{
    #region Public Fields

    public Transform[] Positions;
    public float SpawnDelay = 10;
    public float SpawnInterval = 20;
    public Bonus BonusPrefab;

    #endregion

    #region Private Fields

    /// <summary>
    /// True while a spawned bonus is still waiting to be taken; it pauses the countdown.
    /// </summary>
    private bool _Spawned;
    private float _Timer;

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        _Timer = SpawnDelay;

        World.Instance.OnEndGame += this.EndGameHandler;
    }

    private void EndGameHandler()
    {
        this.enabled = false;
    }

    private void Update()
    {
        if (World.IsServer)
        {
            this.UpdateServer();
        }
    }

    #endregion

    private void UpdateServer()
    {
        if (_Spawned)
        {
            return;
        }

        float dt = Time.deltaTime;
        _Timer -= dt;
        if (_Timer <= 0)
        {
            // Unity's integer Random.Range excludes the maximum, so the result is always a valid
            // index.
            int pos = Random.Range(0, this.Positions.Length);

            BonusConfig[] configs = DataBase.BonusConfigs.Bonuses;
            int config = Random.Range(0, configs.Length);

            var bonus = World.Instance.SpawnBonus(this.Positions[pos].position, config);
            bonus.OnTaken += this.OnTaken;

            _Spawned = true;
        }
    }

    private void OnTaken(Bonus bonus, Hero hero)
    {
        // Unsubscribes so that this handler is not left on the destroyed bonus.
        bonus.OnTaken -= this.OnTaken;

        _Spawned = false;
        _Timer = SpawnInterval;
    }
}
