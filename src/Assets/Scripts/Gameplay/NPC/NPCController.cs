using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using NuclearSunset.Behaviour.Inventory.Types;

/// <summary>
/// Агрессивный NPC
/// </summary>
public class NPCController : MyBehaviour
{
    /// <summary>
    /// Минимальное время, по истечению которого труп может быть уделен, минуты
    /// </summary>
    private const int removeCorpseMin = 30;

    /// <summary>
    /// Минимальное расстояние до игрока, для удаления трупа
    /// </summary>
    private const float minDistPlayerForRemoveCorpse = 30f;

    /// <summary>
    /// Максимальный раиус, в котором нпс праздно шатается
    /// </summary>
    private const float radiusToIdle = 10f;

    #region Fields
    /// <summary>
    /// Враги данного NPC
    /// </summary>
    [SerializeField]
    private string[] enemies;

    /// <summary>
    /// Вероятность нападения на игрока
    /// </summary>
    [SerializeField]
    private float aggresionChanse;

    /// <summary>
    /// Может ли NPC умереть
    /// </summary>
    [SerializeField]
    private bool canDead = true;
    [SerializeField]
    protected int health = 10;
    [SerializeField]
    protected int damageFrom = 10;
    [SerializeField]
    protected int damageTo = 20;

    /// <summary>
    /// Дистанция до атакуемого
    /// </summary>
    [SerializeField]
    protected float distToAttack;

    /// <summary>
    /// Текстура NPC в диалогах
    /// </summary>
    [SerializeField]
    private Sprite npcIcon;

    /// <summary>
    /// Аниматор NPC
    /// </summary>
    [SerializeField]
    private Animator npcAnimator;

    /// <summary>
    /// Управление NavMesh
    /// </summary>
    [SerializeField]
    private NavMeshAgent npcAgent;

    /// <summary>
    /// Время между атаками
    /// </summary>
    [SerializeField]
    protected float intervalBetweenAttack = 2f;
    protected bool capableAttack = true;

    /// <summary>
    /// Типы вражеских атак
    /// </summary>
    [SerializeField]
    protected string[] attackNames;

    /// <summary>
    /// Дистанция до игрока, на которой начнется анимация атаки
    /// </summary>
    protected float distToAction = 50f;

    /// <summary>
    /// Коллайдер для диалога и удара
    /// </summary>
    [SerializeField]
    private Collider colliderForDialogAndHit;

    /// <summary>
    /// Точка для авторотации пользовательского интерфейса 
    /// (чтобы нпс не заслоняли полоска хелсов и т.д,
    /// для разных NPC она будет разная)
    /// </summary>
    [SerializeField]
    private Transform autoRotatePoint;
    #endregion
    
    #region Настройки до начала игры
    public event PlayerStats.SimpleDelegate HitedDamage;

    [SerializeField]
    private int scoresForKill;
    #endregion

    // Время смерти (если мертв)
    public DateTime TimeOfDead { get; protected set; }

    // Предметы трупа
    public List<Item> CorpseItems;

    // Цель нападения
    protected Transform enemyTranform;

    // Трансформ игрока
    protected Transform playerTransform;

    // Точка идели
    protected Vector3? idleTarget;

    // Индекс спавн зоны, если -1 - спавн зона не нужна (создана в редакторе или на данный момент не активна)
    public int SpawnZoneIndex { get; private set; }

    // Гуляющее по спавн зоне NPC
    private SpawnZone currentSpawnZone;

    /// <summary>
    /// Событие смерти NPC в spawnArea
    /// </summary>
    private event EventHandler deadNPCInArea;

    /// <summary>
    /// Агресивность
    /// </summary>
    public bool Aggresion { get; protected set; }

    /// <summary>
    /// Начальная скорость
    /// </summary>
    private float startSpeed;

    private Renderer meshRenderer;

    private float timerFindEnemy;

    protected void Awake()
    {
        // The ragdoll starts off: bodies are kinematic with no gravity, or nothing changes if the
        // animator has a "Dead" state.
        ragdollEnabled = false;
        npcAgent.enabled = false;
        // Walking speed is derived from this value in SetSpeed, so it is read from the prefab's
        // agent before anything changes npcAgent.speed.
        startSpeed = npcAgent.speed;
        // -1 means no spawn zone. AddDeadEventFromSpawnArea overwrites it after Awake and before
        // Start.
        SpawnZoneIndex = -1;
        meshRenderer = cacheTransform.GetComponentInChildren<Renderer>(true);
    }

    protected void Start()
    {
        npcAgent = GetComponent<NavMeshAgent>();
        playerTransform = GameManager.Instance.cacheTransform.parent;
        npcAgent.enabled = false;

        // Если NPC выгружен без Health, но с уже установленным texture (сделали труп)
        if (Health <= 0)
        {
            ragdollEnabled = true;
        }

        if (SpawnZoneIndex != -1)
        {
            // The zone is resolved only here, by UniqueAreaIndex. If nothing matches,
            // currentSpawnZone stays null and pointToIdle wanders around the NPC itself.
            currentSpawnZone = new List<SpawnZone>(FindObjectsOfType<SpawnZone>()).Find(zone => zone.UniqueAreaIndex == SpawnZoneIndex);
        }
    }

    /// <summary>
    /// Определение, является ли NPC вражесним для игрока
    /// </summary>
    public bool PlayerIsEnemy
    {
        get
        {
            // "player" marks the player as a target. The other entries are compared with NPC
            // GameObject names.
            return enemies.Contains("player");
        }
    }

    /// <summary>
    /// Агрессивен ли NPC по отношению к игроку
    /// </summary>
    public bool AgressiveToPlayer
    {
        get
        {
            if (enemyTranform != null)
            {
                // Any target without an NPCController is taken to be the player.
                return enemyTranform.GetComponent<NPCController>() == null;
            }
            return false;
        }
    }

    /// <summary>
    /// Определяет возможен ли переход в Агресивное состояние. 
    /// Этот метод необходимо вызывать при инициализации гуляющего или сторожа.
    /// В агрессивном состоянии NPC не спит
    /// </summary>
    public void CalculateAggresion()
    {
        // The roll lies in [0.01, 1], so aggresionChanse works as a probability: 0.3 gives about
        // (0.3 - 0.01) / 0.99 ≈ 29% aggressive NPCs, 1 or more gives all of them, and anything
        // below 0.01 gives none.
        float chanse = UnityEngine.Random.Range(0.01f, 1f);
        Aggresion = chanse >= 0.01f && chanse <= aggresionChanse;
    }

    /// <summary>
    /// Событие смерти в области
    /// </summary>
    public void AddDeadEventFromSpawnArea(EventHandler spawnArea, int spawnZoneIndex)
    {
        // The index is stored even when spawnArea is null, so Start still looks up the zone.
        SpawnZoneIndex = spawnZoneIndex;

        if (spawnArea != null)
        {
            deadNPCInArea += spawnArea;
        }
    }

    /// <summary>
    /// Уничтожение трупа через некоторое время
    /// </summary>
    protected void RemoveCorpse()
    {
        // Both must hold: the player is at least 30 units away, and more than 30 game minutes have
        // passed since TimeOfDead. Otherwise nothing happens, so the check has to be repeated.
        if (Vector3.Distance(cacheTransform.position, playerTransform.position) >= minDistPlayerForRemoveCorpse)
        {
            if (TimeOfDead.AddMinutes(removeCorpseMin) < GameTimeManager.Instance.GameTime)
            {
                Destroy(cacheGameObject);
            }
        }
    }

    /// <summary>
    /// Здоровье NPC
    /// </summary>
    public int Health
    {
        get
        {
            return health;
        }
        set
        {
            health = value;

            // Values below 0 are clamped to 0. SetAsDead runs on every set to 0 or below, not only
            // the first one.
            if (health <= 0)
            {
                health = 0;
                SetAsDead();
            }
        }
    }

    /// <summary>
    /// Иконка NPC в диалогах
    /// </summary>
    public Sprite NPCIcon
    {
        get
        {
            return npcIcon;
        }
    }

    /// <summary>
    /// Включение/Отключение ragdoll
    /// </summary>
    protected bool ragdollEnabled
    {
        set
        {
            // There are two death modes. If layer 0 has a "Dead" state, it is played and the
            // rigidbodies are left alone, so passing false does nothing. Otherwise every child
            // Rigidbody switches between animated (kinematic, rotation frozen, no gravity) and
            // physics-driven.
            if (!npcAnimator.HasState(0, Animator.StringToHash("Dead")))
            {
                if (value)
                {
                    // The agent and animator are turned off first so they stop driving the
                    // transforms that physics takes over.
                    npcAgent.enabled = false;
                    npcAnimator.enabled = false;
                }

                Rigidbody[] rigidbodys = GetComponentsInChildren<Rigidbody>();

                foreach (Rigidbody body in rigidbodys)
                {
                    body.freezeRotation = !value;
                    body.isKinematic = !value;
                    body.useGravity = value;
                }
            }
            else if (value)
            {
                npcAnimator.Play("Dead");
            }
        }
    }

    /// <summary>
    /// Отсчет времени между нападениями
    /// </summary>
    protected IEnumerator SetIntervalBetweenAttack()
    {
        // Meant to run as a coroutine: attacks are blocked for intervalBetweenAttack seconds, 2 by
        // default.
        capableAttack = false;

        yield return new WaitForSeconds(intervalBetweenAttack);

        capableAttack = true;
    }
    #region Hit methods
    /// <summary>
    /// Уменьшение хп при ударе
    /// </summary>
    /// <param name="attackedCharacter">Тот кто нанес урон</param>
    /// <param name="countDamage">Наносимый урон</param>
    public void HitDamage(Transform attackedCharacter, int countDamage)
    {
        if (Health > 0 && canDead)
        {
            if (attackedCharacter != null)
            {
                // Hits from the player are ignored entirely, with no health lost, unless "player"
                // is in enemies. Hits from other NPCs always count. A null attacker still deals
                // damage but changes neither the target nor the aggression.
                if (attackedCharacter.GetComponent<NPCController>() == null && !enemies.Contains("player"))
                {
                    return;
                }

                Aggresion = true;
                enemyTranform = attackedCharacter;
            }

            // At 0 the setter runs SetAsDead, which adds scoresForKill only while the target is
            // the player, so enemyTranform has to be set before this line.
            Health -= countDamage;

            if (Health <= 0)
            {
                ragdollEnabled = true;
            }

            // This also fires on the killing hit.
            if (HitedDamage != null)
                HitedDamage();
        }
    }
    #endregion;

    #region Animation methods
    /// <summary>
    /// Воспроизведение нужной анимации
    /// </summary>
    protected void PlayAnimationState(string nowState)
    {
        var nowInfo = npcAnimator.GetCurrentAnimatorStateInfo(0);
        int activeHash = Animator.StringToHash(nowState);

        // Plays only on a change, so a running state is not restarted from its beginning on every
        // call.
        if (activeHash != nowInfo.shortNameHash)
            npcAnimator.Play(activeHash);
    }

    /// <summary>
    /// Отсутствие анимации в данный момент
    /// </summary>
    protected bool NotAnimationPlay(string shortHashName)
    {
        int animationHash = Animator.StringToHash(shortHashName);
        return npcAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != animationHash;
    }
    #endregion;

    #region Delegates methods
    /// <summary>
    /// Если NPC умер, то необходимо вызвать событие Dead из spawnArea с указанием данного NPC
    /// </summary>
    private void DeadNPCInSpawnArea()
    {
        if (deadNPCInArea != null)
        {
            // The handlers are cleared after one call, so a spawn area hears about each death at
            // most once, even if SetAsDead runs again.
            deadNPCInArea(this, null);
            deadNPCInArea = null;
        }
    }
    #endregion

    /// <summary>
    /// Кэшированный npcAgent
    /// </summary>
    protected NavMeshAgent navMeshAgent
    {
        get
        {
            // Reading this property turns the agent on. Awake and Start leave it off, so the first
            // movement call is what puts the NPC on the NavMesh.
            if (!npcAgent.enabled)
                npcAgent.enabled = true;

            return npcAgent;
        }
    }

    protected Vector3 upPosition
    {
        get
        {
            return new Vector3(cacheTransform.position.x, cacheTransform.position.y + 1f, cacheTransform.position.z);
        }
    }

    /// <summary>
    /// Бег и ходьба отличаются скоростью
    /// </summary>
    protected void SetSpeed(bool run)
    {
        // Walking is half speed: with startSpeed 4, running is 4 and walking is 2.
        npcAgent.speed = run ? startSpeed : startSpeed / 2;
    }

    /// <summary>
    /// Проверка умерла ли цель
    /// </summary>
    protected void CheckTargetDead()
    {
        if (enemyTranform == null)
        {
            return;
        }

        NPCController enemyNPC = enemyTranform.GetComponent<NPCController>();
        // Only NPC targets are dropped when dead; a player target is kept.
        if (enemyNPC != null && enemyTranform.GetComponent<NPCController>().Health <= 0)
        {
            enemyTranform = null;
        }
    }

    /// <summary>
    /// Проверка, приблизился ли враг
    /// </summary>
    /// <returns></returns>
    protected bool NearEnemy()
    {
        if (Aggresion)
        {
            // The search runs about twice a second. The timer only grows while the NPC is
            // aggressive and resets after each search. It returns true only on the frame a search
            // finds someone, and the target is picked at random among everyone within
            // distToAction.
            if (timerFindEnemy > .5f)
            {
                timerFindEnemy = 0;
                Transform[] enemysTrans = NPCSpawner.Instance.GetEnemyPositions(cacheTransform.position, enemies, distToAction);
                if (enemysTrans.Length > 0)
                {
                    enemyTranform = enemysTrans[UnityEngine.Random.Range(0, enemysTrans.Length)];
                    return true;
                }
            }
            else
            {
                timerFindEnemy += Time.deltaTime;
            }
        }

        return false;
    }

    /// <summary>
    /// Смерть NPC
    /// </summary>
    private void SetAsDead()
    {
        if (enemyTranform != null && enemyTranform.GetComponent<NPCController>() == null)
            PlayerStats.Instance.ScoresToNextLevel += scoresForKill;

        TimeOfDead = GameTimeManager.Instance.GameTime;
        // With the collider off, the body takes no more hits or dialogue.
        colliderForDialogAndHit.enabled = false;
        DeadNPCInSpawnArea();
    }

    /// <summary>
    /// Точка для авторотации
    /// </summary>
    public Transform AutoRotatePoint
    {
        get
        {
            return autoRotatePoint;
        }
    }

    /// <summary>
    /// Точка для бездельничания
    /// </summary>
    protected Vector3 pointToIdle
    {
        get
        {
            if (currentSpawnZone == null)
            {
                // Loops until a sample succeeds. With an unlimited search distance, any NavMesh in
                // the scene is enough. The point is within 10 units horizontally of the NPC, at
                // its height.
                while (true)
                {
                    Vector2 randomLocationItemRange = UnityEngine.Random.insideUnitCircle * radiusToIdle;
                    Vector3 randomLocationItem = new Vector3(randomLocationItemRange.x + cacheTransform.position.x, cacheTransform.position.y, randomLocationItemRange.y + cacheTransform.position.z);
                    NavMeshHit hit;
                    if (NavMesh.SamplePosition(randomLocationItem, out hit, Mathf.Infinity, NavMesh.AllAreas))
                    {
                        return hit.position;
                    }
                }
            }
            else
            {
                // Retries until the zone returns a non-null position.
                while (true)
                {
                    var point = currentSpawnZone.RandomPosition;
                    if (point != null)
                        return (Vector3)point;
                }
            }
        }
    }
}
