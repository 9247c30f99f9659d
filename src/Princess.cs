/*
 * Plays the princess prop's "win" animation when every wave is killed, and "lose" when the level
 * end is reached or a hero revive fails; event handlers are added in Start and removed in
 * OnDestroy.
 */
using UnityEngine;

public class Princess : Prop
{
    protected override void Start()
    {
        base.Start();
        EventManager.manager.allWavesKilled += AllWavesKilled;
        EventManager.manager.levelEnderReached += Lose;
        EventManager.manager.heroReviveFailDelegate += Lose;
    }

    private void Lose()
    {
        if (anim != null)
        {
            anim.Play("lose");
        }
    }

    private void AllWavesKilled()
    {
        if (anim != null)
        {
            anim.Play("win");
        }
    }

    private void OnDestroy()
    {
        EventManager.manager.allWavesKilled -= AllWavesKilled;
        EventManager.manager.levelEnderReached -= Lose;
        EventManager.manager.heroReviveFailDelegate -= Lose;
    }
}
