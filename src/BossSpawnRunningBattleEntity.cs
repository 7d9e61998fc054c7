/*
 * The first speed calculation makes the entity visible and resets its height; after that, speed is
 * set to runningSpeed on every call.
 */
using UnityEngine;

public class BossSpawnRunningBattleEntity : RunningBattleEntity
{
	[Header("BossSpawnRunningBattleEntity")]
	public float runningSpeed = 20f;

	protected override void CaculateMovingSpeed()
	{
		if(!VISIBLE)
		{
			VISIBLE = true;
			ResetPositionY();
		} 
		moveSpeed = runningSpeed;
	}
}
