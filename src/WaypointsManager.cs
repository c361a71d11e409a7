/*
 * Spawns enemies onto waypoint roots. Awake publishes the component as the static Instance.
 * Initialize must run next to read the GameManager and collect every object tagged WAYPOINT_ROOT,
 * because SpawnEnemies stops with a warning until it has. SpawnEnemies takes a list of setup
 * numbers, gathers the roots matching each one and creates one enemy per root. It picks the
 * soldier or simple prefab using the root's chance for the current difficulty. Each enemy is named
 * with a running counter, placed under LevelRoot, bound to its root and spawned.
 */
using UnityEngine;
using System.Collections.Generic;


public class WaypointsManager : MonoBehaviour
{
    public static WaypointsManager Instance = null;

    private WaypointRoot[] m_aWaypointsRoots = null;
    private GameManager gameManager = null;

    void Awake()
    {
        Instance = this;
    }

    public void Initialize()
    {
        gameManager = GameManager.Instance;

        GameObject[] goaWaypointsRoots = GameObject.FindGameObjectsWithTag("WAYPOINT_ROOT");
        int iWaypointRootsCount = goaWaypointsRoots.Length;

        m_aWaypointsRoots = new WaypointRoot[iWaypointRootsCount];

        for (int i = 0; i < iWaypointRootsCount; i++)
        {
            // A tagged object without a WaypointRoot leaves a null slot, which ExtractRoots skips.
            m_aWaypointsRoots[i] = goaWaypointsRoots[i].GetComponent<WaypointRoot>();
        }
    }

    /// <summary>
    /// Returns a new list of the roots whose GetSetup equals iType, in the order they were found;
    /// the list is empty when none match.
    /// </summary>
    private List<WaypointRoot> ExtractRoots(int iType)
    {
        List<WaypointRoot> aOutWaypointsRoots = new List<WaypointRoot>();
        int iWaypointsRootCount = m_aWaypointsRoots.Length;

        for (int i = 0; i < iWaypointsRootCount; i++)
        {
            if (m_aWaypointsRoots[i] == null)
                continue;

            int iWaypointRootType = m_aWaypointsRoots[i].GetSetup();
            if (iWaypointRootType == iType)
            {
                aOutWaypointsRoots.Add(m_aWaypointsRoots[i]);
            }
        }

        return aOutWaypointsRoots;
    }

    /// <summary>
    /// Returns null for any class other than SIMPLE or SOLDIER.
    /// </summary>
    public GameObject InstantiateEnemy(Enemy.EnemyClass enemyClass)
    {
        GameObject enemy = null;

        if (enemyClass == Enemy.EnemyClass.SIMPLE)
            enemy = Instantiate(gameManager.levelAssets.SimpleEnemyPrefab, new Vector3(), Quaternion.identity) as GameObject;
        else if (enemyClass == Enemy.EnemyClass.SOLDIER)
            enemy = Instantiate(gameManager.levelAssets.SoldierEnemyPrefab, new Vector3(), Quaternion.identity) as GameObject;

        return enemy;
    }

    public void SpawnEnemies(ref List<int> aSetupTypes)
    {
        if (m_aWaypointsRoots == null)
        {
            Debug.LogWarning("you are trying to spawn enemies but WaypointsManager::Initialize() has not been called yet!");
            return;
        }

        // A setup number listed twice spawns a second enemy on each of its roots.
        int iEnemyTypesCount = aSetupTypes.Count;
        int iEnemiesPerSetup = 0;
        int iEnemyCounter = 1;
        for (int i = 0; i < iEnemyTypesCount; i++)
        {
            List<WaypointRoot> aWaypointsRoots = ExtractRoots(aSetupTypes[i]);

            iEnemiesPerSetup = aWaypointsRoots.Count;
            for (int j = 0; j < iEnemiesPerSetup; j++)
            {
                if (aWaypointsRoots[j] == null)
                    continue;

                int soldierProbability = 0;
                // Any difficulty other than EASY or MEDIUM uses the hard chance.
                if (gameManager.GameDifficulty == GameManager.Difficulty.EASY)
                    soldierProbability = aWaypointsRoots[j].easySoldierProbability;
                else if (gameManager.GameDifficulty == GameManager.Difficulty.MEDIUM)
                    soldierProbability = aWaypointsRoots[j].mediumSoldierProbability;
                else
                    soldierProbability = aWaypointsRoots[j].hardSoldierProbability;

                Enemy.EnemyClass enemyClass = Enemy.EnemyClass.SIMPLE;
                // Range(0, 100) yields 0 to 99, so a chance of 50 makes a soldier for half the
                // values, 0 never does and 100 always does.
                if (Random.Range(0, 100) < soldierProbability)
                    enemyClass = Enemy.EnemyClass.SOLDIER;

                GameObject enemy = InstantiateEnemy(enemyClass);
                enemy.name = "Enemy_" + ((enemyClass == Enemy.EnemyClass.SIMPLE) ? "simple_" : "soldier_") + iEnemyCounter.ToString();
                enemy.transform.parent = LevelRoot.Instance.transform;

                var enemyScript = enemy.GetComponent<Enemy>();
                // An enemy without an Enemy script stays in the scene unbound and does not advance
                // the counter, so the next enemy reuses its number.
                if (enemyScript == null)
                    continue;

                enemyScript.SetWaypointRoot(aWaypointsRoots[j]);
                enemyScript.Spawn();

                iEnemyCounter++;
            }
        }
    }
}
