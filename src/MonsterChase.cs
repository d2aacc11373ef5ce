/*
 * Moves the monster. It walks between random nodes of its current node set, chases the player it
 * sees, and goes to a hiding player while a discovery check runs. KillCheck, called by the player
 * within 3 units, kills a player who is neither hiding nor already dying.
 */
using UnityEngine;

public class MonsterChase : MonoBehaviour
{
    public static MonsterChase Ins;

    /// <summary>
    /// One transform per node set; its children are the nodes. Set 0 is the halls, 1 to 4 the
    /// puzzle rooms.
    /// </summary>
    public Transform[] nodeSets;
    public int nodeset;
    public Transform goal;
    public Transform oldNode;
    public Transform player;

    public float speed = 3;
    public float sightRange = 10;
    public float hideRange = 6;

    public bool PlayerSight;
    public bool chaseOn;
    public bool canHideCheck;
    public bool looking;
    public bool hideProximity;

    void Awake()
    {
        Ins = this;
    }

    void Start()
    {
        DataManager.Ins.monsterOut = true;
        PickNode(nodeset);
    }

    public void PickNode(int set)
    {
        oldNode = nodeSets[set].GetChild(Random.Range(0, nodeSets[set].childCount));
        goal = oldNode;
    }

    /// <summary>
    /// True while the player hides within hideRange.
    /// </summary>
    bool HidingNear()
    {
        return DataManager.Ins.isHiding && Vector3.Distance(transform.position, player.position) <= hideRange;
    }

    void Update()
    {
        PlayerSight = Vector3.Distance(transform.position, player.position) <= sightRange && !DataManager.Ins.isHiding;
        PlayerBehavior.Ins.canSeeMonster = PlayerSight;

        if (PlayerSight)
        {
            chaseOn = true;
            goal = player;
        }
        else if (chaseOn)
        {
            chaseOn = false;
            goal = oldNode;
        }

        if (canHideCheck)
        {
            looking = true;
            goal = player;
        }
        hideProximity = HidingNear();

        transform.position = Vector3.MoveTowards(transform.position, goal.position, speed * Time.deltaTime);
        if (goal == oldNode && transform.position == oldNode.position)
        {
            PickNode(nodeset);
        }
    }

    public void PlayerHiding()
    {
        chaseOn = false;
        goal = oldNode;
        hideProximity = HidingNear();
    }

    public void HideCheckReset()
    {
        canHideCheck = false;
        looking = false;
        goal = oldNode;
    }

    public void KillCheck()
    {
        if (!DataManager.Ins.isHiding && !DataManager.Ins.dying)
        {
            PlayerBehavior.Ins.monsterDeath();
            InGameUiHandler.Ins.Death(2f, 0);
        }
    }
}
