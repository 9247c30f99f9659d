/*
 * Gathers the game's events as public delegate fields on one static instance that lives across
 * scenes. Senders invoke a field directly or through a wrapper method, and listeners add and
 * remove handlers with += and -=. Every field but onBackButtonClick starts as an empty delegate,
 * so invoking it with no listeners does nothing instead of throwing; onBackButtonClick starts
 * null, so it must be checked before it is invoked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager
{
	/// <summary>
	/// Created once, when the class is first used; it is not tied to a scene, so handlers added by
	/// a scene object stay until they are removed.
	/// </summary>
	public static EventManager manager = new EventManager();

	// level
	public Action<Agent, Vector3> enemyKilled = delegate {};
	public Action<Agent> agentChangedFaction = delegate {};
	/// <summary>
	/// Game listens to allWavesKilled, heroReviveFailDelegate and levelEnderReached and turns them
	/// into a win or a loss.
	/// </summary>
	public Action allWavesKilled = delegate {};
	public Action levelEnderReached = delegate {};
	public Action heroReviveFailDelegate = delegate {};
	public Action playerKilled = delegate {};
	public Action<HumanPlayer, float, float> playerHealthChanged = delegate {};
	public Action<float, string> waveCountdownStart = delegate {};
	public Action<List<FloorComboDescription>> floorCombosAddedEvent = delegate {};
	public Action<List<FloorComboDescription>> floorCombosRemovedEvent = delegate {};
	public Action<Floor> floorAddedEvent = delegate {};
	public Action<Floor, Floor> floorUpgraded = delegate {};
	public Action showBuildFloorPointerDelagate = delegate {};
	public Action specialPowerUsedDelegate = delegate {};
	public Action missileExplodedInTheAir = delegate {};
	public Action sackTrapOnFire = delegate {};
	public Action princessBubbleWillMoveAway = delegate {};
	public Action<int, float> cameraShakeDelegate = delegate {};
	public Action defeatSequenceEnded = delegate {};
	public Action levelFinishedInAnyWayDelegate = delegate {};

	// map and shops
	public Action onBackButtonClick;
	public Action<Location> structureOwnerChanged = delegate {};
	public Action<string> floorAchiveUpgraded = delegate {};
	public Action<string> heroBoughtSuccess = delegate {};
	public Action refillSlotChangedEvent = delegate {};
	public Action<bool> realMoneyShopBillerReady = delegate {};
	public Action<bool> realMoneyShopItemPurchaseRestor = delegate {};
	public Action<string, string> realMoneyShopItemPurchased = delegate {};
	public Action<string, string> realMoneyShopItemPurchasCancelled = delegate {};
	public Action<string, string> realMoneyShopItemPurchasFailed = delegate {};
	public Action<string, string> realMoneyShopItemPurchasDeferred = delegate {};
	public Action<string, string> realMoneyShopItemPurchaseConnectionProblem = delegate {};
	public Action realMoneyShopClosedDelegate = delegate {};

	/// <summary>
	/// The wrappers below only invoke their delegate with the same arguments; listeners run in the
	/// order they were added.
	/// </summary>
	public void floorAdded(Floor floor)
	{
		floorAddedEvent(floor);
	}

	public void ShowBuildFloorPointer()
	{
		showBuildFloorPointerDelagate();
	}

	public void SpecialPowerUsed()
	{
		specialPowerUsedDelegate();
	}

	public void CameraShake(int level, float time)
	{
		cameraShakeDelegate(level, time);
	}

	public void LevelFinishedInAnyWay()
	{
		levelFinishedInAnyWayDelegate();
	}

	public void FloorAchiveUpgraded(string level)
	{
		floorAchiveUpgraded(level);
	}

	public void HeroBoughtSuccess(string hero)
	{
		heroBoughtSuccess(hero);
	}

	public void refillSlotChanged()
	{
		refillSlotChangedEvent();
	}

	// nothing listens to these
	public void EnemySpawnDetected()
	{
	}

	/// <summary>
	/// Like the method above, these bodies are empty, so calls to them have no effect.
	/// </summary>
	public void RealMoneyShopClosedWithNoPurchase()
	{
	}

	public void CoinsPurchased(int amount)
	{
	}

	public void GemsPurchased(int amount)
	{
	}
}
