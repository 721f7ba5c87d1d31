/*
 * Drives a monster through a small state machine layered on NPCController. It starts chasing,
 * falls back to wandering between idle points and sitting when it has no target, and attacks when
 * close enough. States change only while the player is within distToAction, apart from the dead
 * check. A coroutine plays step sounds every half second while the state is a moving one.
 */
using System.Collections;
using UnityEngine;

public class MonsterController : NPCController
{
	private const float timeBetweenStepsSound = 0.5f;

	private enum MonsterState
	{
		Idle,
		PacificWalk,
		TargetConvergence,
		Attack,
		Dead
	}

	[SerializeField]
	private float minTimeToSit;
	[SerializeField]
	private float maxTimeToSit;

	[SerializeField]
	private AudioClip[] audioClipsSteps;

	private MonsterState currentState;

	private float sitTimer;
	private float timeToSit;
	private Vector3? sitPosition;

	private void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		base.Start();

		currentState = MonsterState.TargetConvergence;
		PlayAnimationState("Run");
		StartCoroutine(CoroutineStepsSound());
	}

	void Update()
	{
		// While Health is 0, the state is forced to Dead and RemoveCorpse runs every frame. Dead
		// has no case in the switch, so nothing else happens.
		if (Health == 0)
		{
			if (currentState != MonsterState.Dead)
			{
				currentState = MonsterState.Dead;
			}
			RemoveCorpse();
		}

		// Beyond distToAction from the player, the state machine is frozen, including sit timers
		// and chases.
		if (Vector3.Distance(playerTransform.position, cacheTransform.position) <= distToAction)
		{
			switch (currentState)
			{
				case MonsterState.Idle:
					// Sitting lasts timeToSit, a random span chosen when the monster arrived at
					// its idle point.
					sitTimer += Time.deltaTime;
					if (sitTimer >= timeToSit)
					{
						sitTimer = 0f;
						PlayAnimationState("Run");
						currentState = MonsterState.PacificWalk;
					}
					CheckAggression();
					break;
				case MonsterState.PacificWalk:
					// A destination is requested only once. If pointToIdle yields null, the
					// request is retried on the next frame.
					if (!sitPosition.HasValue)
					{
						sitPosition = pointToIdle;
						if (sitPosition.HasValue)
							navMeshAgent.SetDestination(sitPosition.Value);
					}
					else if (Vector3.Distance(cacheTransform.position, sitPosition.Value) < 1f)
					{
						sitPosition = null;
						timeToSit = Random.Range(minTimeToSit, maxTimeToSit);
						currentState = MonsterState.Idle;
						PlayAnimationState("Sit");

					}
					CheckAggression();
					break;
				case MonsterState.TargetConvergence:
					// When the target is lost, the monster goes back to wandering at the
					// non-aggressive speed. The return skips the rest of this frame's processing.
					if (!enemyTranform)
					{
						currentState = MonsterState.PacificWalk;
						PlayAnimationState("Run");
						SetSpeed(false);
						return;
					}
					Moving();
					break;
				case MonsterState.Attack:
					// Waits until both attack animations have stopped before resuming the chase.
					if (NotAnimationPlay("Attack0") && NotAnimationPlay("Attack1"))
					{
						PlayAnimationState("Run");
						currentState = MonsterState.TargetConvergence;
					}
					break;
			}
		}
	}

	/// <summary>
	/// Any enemy found by NearEnemy switches the monster to chasing at aggressive speed, even
	/// mid-sit.
	/// </summary>
	void CheckAggression()
	{
		NearEnemy();
		if(enemyTranform)
		{
			currentState = MonsterState.TargetConvergence;
			PlayAnimationState("Run");
			SetSpeed(true);
		}
	}

	/// <summary>
	/// Re-targets the nav agent every frame to follow a moving enemy. An attack is attempted only
	/// while capableAttack allows it.
	/// </summary>
	protected void Moving()
	{
		CheckTargetDead();

		if (enemyTranform != null)
		{
			navMeshAgent.destination = enemyTranform.position;

			if (capableAttack)
			{
				WaitTargetConvergence();
			}
		}
	}

	protected void WaitTargetConvergence()
	{
		// Distance is measured from upPosition rather than from the transform's own position.
		float dist = Vector3.Distance(upPosition, enemyTranform.position);

		if (dist < distToAttack)
		{
			// Integer Random.Range(0, 2) yields 0 or 1, selecting "Attack0" or "Attack1".
			PlayAnimationState("Attack" + Random.Range(0, 2));
			currentState = MonsterState.Attack;

			NPCController enemyController = enemyTranform.GetComponent<NPCController>();

			// NPC targets receive the attacker's transform along with the damage; anything else is
			// treated as the player and damages PlayerStats.
			if (enemyController != null)
				enemyController.HitDamage(cacheTransform, Random.Range(damageFrom, damageTo + 1));
			else
				PlayerStats.Instance.HitDamage(Random.Range(damageFrom, damageTo + 1));

			StartCoroutine(SetIntervalBetweenAttack());
		}
	}

	private IEnumerator CoroutineStepsSound()
	{
		// The loop ends once the state becomes Dead.
		while(currentState != MonsterState.Dead)
		{
			if(currentState == MonsterState.TargetConvergence || currentState == MonsterState.PacificWalk)
			{
				cacheAudioSource.PlayOneShot(audioClipsSteps[Random.Range(0, audioClipsSteps.Length)]);
			}
			yield return new WaitForSeconds(timeBetweenStepsSound);
		}
	}
}
