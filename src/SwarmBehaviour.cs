/*
 * Boids-style movement for entities sharing a cluster id. Awake registers each entity in a static
 * dictionary keyed by its ClusterID string, so all members of a cluster share one entity list and
 * one cached centre and average velocity. Each frame Update counts the entity toward a refresh of
 * those cached values, builds a direction from cohesion, alignment, separation, avoidance of
 * transforms, other clusters and controllers, wander and the anchor pull, blends that direction
 * into the velocity and moves the transform. Two coroutines started in Start refresh the wander
 * vector and a random neighbour subset at random intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// SwarmBehaviour moves its own transform directly, it should not have any Physics/Kinematic component,
// SwarmBehaviour is intended to run on plain transforms for efficient swarm movement

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(ClusterID))]
public class SwarmBehaviour : MonoBehaviour
{
    /// <summary>
    /// Per-cluster avoidance rule; clusterName is looked up in the registry, and a rule with both
    /// flags false has no effect.
    /// </summary>
    [System.Serializable]
    public struct ClusterAvoidance
    {
        public string clusterName;
        public bool avoidIndividuals;
        public bool avoidClusterCenter;
        /// <summary>
        /// Push distance for both checks: inclusive for the cluster centre, exclusive for
        /// individual members.
        /// </summary>
        public float avoidancePushRadius;
    }


    [Header("Swarm settings")]
    [SerializeField] private float m_Cohesion = 1.0f;
    [SerializeField] private float m_Alignment = 1.0f;
    [SerializeField] private float m_Seperation = 1.0f;
    [Tooltip("How close to a neighbour before we move away from them")]
    [SerializeField] private float m_SeperationDist = 1.0f;

    [SerializeField] private bool m_EnableWander = true;
    [SerializeField] private float m_WanderMinTimer;
    [SerializeField] private float m_WanderMaxTimer;
    [Range(0.0f, 0.9f), Tooltip("New wander vector ratio, 0.0f means instant change in wander vectors, 0.9f means wander vector slowly changes overtime")]
    [SerializeField] private float m_WanderNewVecRatio;
    [SerializeField] private float m_Wander = 1.0f;
    /// <summary>
    /// Null or inactive transforms are skipped; those within m_AvoidanceRadius push this entity
    /// away.
    /// </summary>
    [SerializeField] private Transform[] m_AvoidanceTransforms;
    [SerializeField] private float m_AvoidanceForce = 1.0f;
    [SerializeField] private float m_AvoidanceRadius = 1.0f;
    [SerializeField] private ClusterAvoidance[] m_AvoidanceClusters;

    [Header("Movement settings")]
    [SerializeField] private float m_Speed = 1.0f;
    [Range(0.0f, 1.0f), Tooltip("Swarm flocking force to anchor ratio. 1.0f is to use only flocking values, 0.0f is to only use anchor values")]
    [SerializeField] private float m_AnchorSwarmRatio = 0.1f;
    [Range(0.0f, 1.0f), Tooltip("Movement update ratio of oldVelocity : newVelocity. 0.0f means no update of movement, 1.0f means instantenous change of velocity")]
    [SerializeField] private float m_VelocityUpdateRatio = 1.0f;

    [Header("Control settings")]
    [SerializeField] private Transform m_AnchorTransform;
    [SerializeField] private bool m_SnapWhenFar = true;
    /// <summary>
    /// An entity farther than m_AnchorRange + m_AnchorRadius + m_FarRange from its anchor is
    /// snapped back.
    /// </summary>
    [SerializeField] private float m_FarRange = 1.0f;
    [Tooltip("How large is our anchor's sphere collider radius")]
    [SerializeField] private float m_AnchorRadius = 1.0f;
    [Tooltip("How far away from the radius can the swarm wander from")]
    [SerializeField] private float m_AnchorRange = 1.0f;
    [SerializeField] Transform[] m_Controllers;

    [Header("Optimization Settings")]
    [SerializeField] private bool m_EnableRandomNeighbours = true;
    /// <summary>
    /// Used with integer Random.Range, whose upper bound is exclusive: min 3 and max 5 picks 3 or 4
    /// neighbours, capped at the swarm size.
    /// </summary>
    [SerializeField] private int m_NeighbourCountMax = 5;
    [SerializeField] private int m_NeighbourCountMin = 3;
    [SerializeField] private float m_NeighbourShuffleTimeMax = 1.0f;
    /// <summary>
    /// Passed to Random.Range as the minimum, with m_NeighbourShuffleTimeMax as the maximum.
    /// </summary>
    [SerializeField] private float m_NeighbourShuffleTimeMin = 2.0f;


    private Vector3 m_Velocity = Vector3.zero;
    private Vector3 m_WanderDirection = Vector3.zero;
    private Coroutine m_GenerateWanderCR;
    private Coroutine m_RandomNeighboursCR;
    private ClusterID m_ClusterID;
    private int m_SwarmIndex = 0;
    private MeshRenderer m_MeshRenderer;
    private List<SwarmBehaviour> m_OwnSwarm;
    private List<SwarmBehaviour> m_Neighbours = new List<SwarmBehaviour>();
    private VRTK.VRTK_ControllerEvents[] m_ControllerEvents;

    /// <summary>
    /// One per cluster id; wraps the shared entity list and the centre and direction averages that
    /// every member reads.
    /// </summary>
    class SwarmClusterInfo
    {
        class Swarm
        {
            // allows us to use all flocking entities of a specific cluster
            public List<SwarmBehaviour> entities = new List<SwarmBehaviour>();

            // allows us to avoid heavy calculations every frame by evenly distributing calculations in the swarm
            private int updateCount = 0;

            private Vector3 swarmCenter = Vector3.zero;
            private Vector3 swarmDirection = Vector3.zero;

            public void UpdateSwarm(SwarmBehaviour sb)
            {
                updateCount++;

                // Each member calls this once per frame, so with N members the averages are
                // refreshed roughly once per frame rather than N times.
                if (updateCount >= entities.Count)
                {
                    RecalculateFlockValues();

                    updateCount = 0;
                }
            }


            private void RecalculateFlockValues()
            {
                swarmCenter = Vector3.zero;
                swarmDirection = Vector3.zero;

                foreach (var e in entities)
                {
                    swarmCenter += e.transform.position;
                    swarmDirection += e.m_Velocity;
                }

                // The centre is the average position and the direction the average velocity of all
                // listed entities.
                swarmCenter /= entities.Count;
                swarmDirection /= entities.Count;
            }

            public Vector3 SwarmDirection
            {
                get { return swarmDirection; }
            }
            public Vector3 SwarmCenter
            {
                get { return swarmCenter; }
            }

        }


        Swarm m_Swarm = new Swarm();

        public List<SwarmBehaviour> swarm
        {
            get { return m_Swarm.entities; }
        }

        public Vector3 SwarmDirection
        {
            get
            {
                return m_Swarm.SwarmDirection;
            }
        }

        public Vector3 SwarmCenter
        {
            get
            {
                return m_Swarm.SwarmCenter;
            }
        }

        public void UpdateSwarmEntity(SwarmBehaviour sb)
        {
            m_Swarm.UpdateSwarm(sb);
        }

    }

    /// <summary>
    /// Static, so it is shared by every entity; only Awake adds keys, and OnDestroy removes an
    /// entity from its list but leaves the key.
    /// </summary>
    static Dictionary<string, SwarmClusterInfo> m_SwarmClusterInstances = new Dictionary<string, SwarmClusterInfo>();

    /// <summary>
    /// Returns the live shared list rather than a copy, so callers see later additions and
    /// removals; null for an unknown id.
    /// </summary>
    public static List<SwarmBehaviour> GetSwarmEntities(string clusterID)
    {
        SwarmClusterInfo swarm_info;
        if (m_SwarmClusterInstances.TryGetValue(clusterID, out swarm_info))
        {
            return swarm_info.swarm;
        }

        return null;
    }

    void Awake()
    {

        m_MeshRenderer = GetComponent<MeshRenderer>();

        m_ClusterID = GetComponent<ClusterID>();

        // ClusterID converts implicitly to its id string, which is the dictionary key.
        if (m_SwarmClusterInstances.ContainsKey(m_ClusterID))
        {
            m_SwarmClusterInstances[m_ClusterID].swarm.Add(this);
        }
        else
        {
            SwarmClusterInfo newSwarmClusterInfo = new SwarmClusterInfo();
            newSwarmClusterInfo.swarm.Add(this);

            // add new swarm instance
            m_SwarmClusterInstances.Add(m_ClusterID, newSwarmClusterInfo);
        }

        // Caches a reference to the shared list, so members that wake later are still seen.
        m_OwnSwarm = GetSwarm();
    }

    public float AnchorSwarmRatio
    {
        get { return m_AnchorSwarmRatio; }
        set { m_AnchorSwarmRatio = value; }
    }

    public float Speed
    {
        get { return m_Speed; }
        set { m_Speed = value; }
    }

    List<SwarmBehaviour> GetSwarm()
    {
        return m_SwarmClusterInstances[m_ClusterID].swarm;
    }

    Vector3 GetSwarmDirection()
    {
        return m_SwarmClusterInstances[m_ClusterID].SwarmDirection;
    }

    Vector3 GetSwarmCenter()
    {
        return m_SwarmClusterInstances[m_ClusterID].SwarmCenter;
    }

    public void SetAnchor(Transform anchorTransform)
    {
        m_AnchorTransform = anchorTransform;
    }

    public void SetAnchor(Transform anchorTransform, float radius, float range)
    {
        m_AnchorTransform = anchorTransform;
        m_AnchorRadius = radius;
        m_AnchorRange = range;
    }

    public void SetColor(Color c, bool ignoreAlpha = true)
    {
        if(ignoreAlpha)
        {
            // Keeps the current alpha; reading material gives this renderer its own material
            // instance, so only this entity changes colour.
            c.a = m_MeshRenderer.material.color.a;
        }

        m_MeshRenderer.material.SetColor("_Color", c);
        // Emission gets the same colour, so the glow matches the base colour.
        m_MeshRenderer.material.SetColor("_EmissionColor", c);
    }

    public void SetControllers(Transform[] controllers)
    {
        m_Controllers = controllers;
    }

    public void SetAvoidanceTransforms(Transform[] avoid)
    {
        m_AvoidanceTransforms = avoid;
    }

    void UpdateSwarm(SwarmBehaviour sb)
    {
        if (m_SwarmClusterInstances.ContainsKey(m_ClusterID))
        {
            m_SwarmClusterInstances[m_ClusterID].UpdateSwarmEntity(sb);
        }
    }

    void Start()
    {
        m_GenerateWanderCR = StartCoroutine(GenerateWanderVector());
        m_RandomNeighboursCR = StartCoroutine(GenerateRandomNeighbours());

        // A point inside the unit sphere, so the starting wander vector has length up to 1.
        m_WanderDirection = Random.insideUnitSphere;

        m_SwarmIndex = m_OwnSwarm.IndexOf(this);
    }

    void Update()
    {
        // Snapping runs before movement is computed, so the step this frame starts from the
        // snapped position.
        if(m_SnapWhenFar && m_AnchorTransform)
        {
            TrySnap();
        }

        UpdateSwarm(this);
        Vector3 moveDir = CalculateVelocityDirection(m_OwnSwarm);


        // The new direction can be longer than 1 because avoidScale multiplies it near
        // controllers.
        m_Velocity = m_Velocity * (1 - m_VelocityUpdateRatio) + moveDir * m_VelocityUpdateRatio;

        transform.position += m_Velocity * m_Speed * Time.deltaTime;
    }

    void LateUpdate()
    {

    }

    IEnumerator UpdateVelocity()
    {
        while (true)
        {
            Vector3 moveDir = CalculateVelocityDirection(m_OwnSwarm);
            m_Velocity = m_Velocity * (1-m_VelocityUpdateRatio) + moveDir * m_VelocityUpdateRatio;

            // Example: a 50 ms interval of 0.2 m/s yields a 0.01 m step.
            yield return new WaitForSeconds(Random.Range(0.0f, 1.0f));
        }
    }

    IEnumerator GenerateWanderVector()
    {
        while (true)
        {
            if (!m_EnableWander)
            {
                yield return null;
            }

            // Blends the previous wander vector with a fresh random unit vector by
            // m_WanderNewVecRatio.
            m_WanderDirection = m_WanderDirection * m_WanderNewVecRatio + Random.insideUnitSphere.normalized * (1.0f-m_WanderNewVecRatio);

            yield return new WaitForSeconds(Random.Range(m_WanderMinTimer, m_WanderMaxTimer));
        }
    }

    IEnumerator GenerateRandomNeighbours()
    {
        while (true)
        {
            if(!m_EnableRandomNeighbours)
            {
                yield return null;
            }
            m_Neighbours.Clear();

            // Capping at the swarm size keeps the probing loop below able to find an unpicked
            // member.
            int grabCount = Mathf.Min(Random.Range(m_NeighbourCountMin, m_NeighbourCountMax), m_OwnSwarm.Count);

            for (int i = 0; i < grabCount; i++)
            {
                int rand = Random.Range(0, m_OwnSwarm.Count);
                
                SwarmBehaviour sb = m_OwnSwarm[rand];
                
                // Probes forward with wraparound to the next member not yet picked; the pick may
                // be this entity, which the velocity calculation skips.
                while (m_Neighbours.Contains(sb))
                {
                    rand++;
                    if (rand >= m_OwnSwarm.Count)
                        rand = 0;

                    sb = m_OwnSwarm[rand];
                }

                m_Neighbours.Add(m_OwnSwarm[rand]);
            }

            yield return new WaitForSeconds(Random.Range(m_NeighbourShuffleTimeMin, m_NeighbourShuffleTimeMax));
        }
    }

    void TrySnap()
    {
        Vector3 disp = transform.position - m_AnchorTransform.position;
        float dist = disp.magnitude;

        // Example: radius 1, range 1 and far range 1 snap beyond distance 3 and place the entity 1
        // to 2 units from the anchor in a random direction.
        if (dist > m_AnchorRange + m_AnchorRadius + m_FarRange)
        {
            transform.position = m_AnchorTransform.position + Random.insideUnitSphere.normalized * Random.Range(m_AnchorRadius, m_AnchorRadius + m_AnchorRange);
        }
    }

    Vector3 CalculateVelocityDirection(List<SwarmBehaviour> swarm)
    {
        Vector3 anchorDispDir = Vector3.zero;
        Vector3 velocityDir = Vector3.zero;

        Vector3 seperationVec = Vector3.zero;
        Vector3 cohesionVec = Vector3.zero;
        Vector3 alignVec = Vector3.zero;
        Vector3 avoidVec = Vector3.zero;

        Vector3 own_position = transform.position;
        // Cohesion and alignment use the cluster-wide cached values even when separation uses only
        // the random neighbour subset.
        cohesionVec = ((GetSwarmCenter() - own_position).normalized) * m_Cohesion;
        alignVec = (GetSwarmDirection().normalized) * m_Alignment;

        // With random neighbours on, separation considers only the current subset, trading
        // accuracy for fewer distance checks.
        var iterSwarm = m_EnableRandomNeighbours ? m_Neighbours : m_OwnSwarm;
        foreach (SwarmBehaviour sb in iterSwarm)
        {
            if (sb == this)
            {
                continue;
            }

            if (!sb || !sb.isActiveAndEnabled)
                continue;

            float dist = Vector3.Distance(own_position, sb.transform.position);

            if (dist <= m_SeperationDist)
            {
                seperationVec += (own_position - sb.transform.position).normalized;
            }
        }

        // Normalized, so the number of close neighbours does not change its strength; a zero sum
        // stays zero.
        seperationVec = seperationVec.normalized * m_Seperation;


        foreach (Transform t in m_AvoidanceTransforms)
        {
            if (t == null)
                continue;

            if (!t.gameObject.activeInHierarchy)
                continue;

            Vector3 dir = own_position - t.position;
            if (dir.magnitude <= m_AvoidanceRadius)
            {
                avoidVec += dir.normalized;
            }
        }


        foreach (var clusterAvoid in m_AvoidanceClusters)
        {
            SwarmClusterInfo swarm_info;

            if (m_SwarmClusterInstances.TryGetValue(clusterAvoid.clusterName, out swarm_info))
            {
                if (!clusterAvoid.avoidClusterCenter && !clusterAvoid.avoidIndividuals)
                {
                    continue;
                }

                Vector3 local_avoid = Vector3.zero;

                if (clusterAvoid.avoidClusterCenter)
                {
                    Vector3 disp = own_position - swarm_info.SwarmCenter;
                    float dist = disp.magnitude;

                    // The distance must be above zero so a zero vector is never normalized; in the
                    // member loop this also skips an entity that checks its own cluster.
                    if (dist <= clusterAvoid.avoidancePushRadius && dist > 0)
                    {
                        local_avoid += disp.normalized;
                    }

                }

                if (clusterAvoid.avoidIndividuals)
                {
                    foreach (SwarmBehaviour sb in swarm_info.swarm)
                    {
                        Vector3 disp = own_position - sb.transform.position;
                        float dist = disp.magnitude;

                        if(dist < clusterAvoid.avoidancePushRadius && dist > 0)
                        {
                            local_avoid += disp.normalized;
                        }
                    }

                }

                // Each avoided cluster contributes at most one unit vector, however many of its
                // members are close.
                if(local_avoid.magnitude > 0)
                {
                    local_avoid.Normalize();
                    avoidVec += local_avoid;
                }
            }
        }

        float avoidScale = 1.0f;
        Vector3 pad_avoid_vel = Vector3.zero;

        for (int i = 0; i < m_Controllers.Length; ++i)
        {
            Transform t = m_Controllers[i];
            if (t == null)
                continue;

            if (!t.gameObject.activeInHierarchy)
                continue;

            Vector3 displs = own_position - t.position;
            float dist = displs.magnitude;
            // Controllers use m_AvoidanceRadius too. Example: radius 1, force 1 and a controller
            // 0.5 away add 1 / 0.25 = 4, so avoidScale becomes 5 and the entity moves five times
            // faster.
            if (dist <= m_AvoidanceRadius && dist != 0)
            {
                avoidVec += displs.normalized;
                // Each nearby controller adds more to the final speed multiplier the closer it is.
                avoidScale += m_AvoidanceRadius / (dist * dist) * m_AvoidanceForce;

                VRTK.VRTK_ControllerEvents evt = t.GetComponent<VRTK.VRTK_ControllerEvents>();
                if(evt)
                {
                    // The controller's own velocity is added so a swipe pushes the swarm along its
                    // motion.
                    pad_avoid_vel += evt.GetVelocity();
                }
            }
        }

        avoidVec = avoidVec.normalized * m_AvoidanceForce;
        avoidVec += pad_avoid_vel * 0.5f; // simulate air drag

        velocityDir = cohesionVec + seperationVec + alignVec + avoidVec;

        if (m_EnableWander)
            velocityDir += m_WanderDirection * m_Wander;


        // normalize velocity dir with all the influencing directions
        velocityDir.Normalize();


        // sphere - similar to radiuial coordinates, used to determine how far away is the wander point from the anchor point
        if (m_AnchorTransform)
        {
            // Compares the distance to the anchor with a shell running from m_AnchorRadius out to
            // m_AnchorRadius + m_AnchorRange.
            anchorDispDir = m_AnchorTransform.position - own_position;
            float depth = anchorDispDir.magnitude;

            // too close to the anchor point, need to curve outwards
            if (depth < m_AnchorRadius)
            {
                // Inside the inner radius the vector is reversed, pushing the entity outward.
                anchorDispDir *= -1.0f;

                anchorDispDir.Normalize();

            }

            // outside of anchor's sphere influence
            else if (depth > m_AnchorRange + m_AnchorRadius)
            {
                // Beyond the shell the unit vector pulls the entity back toward the anchor.
                anchorDispDir.Normalize();
            }

            // within the spherical influence, use wander direction instead, nop anchor movement
            else
            {
                // Inside the shell the anchor adds nothing and only flocking steers.
                anchorDispDir = Vector3.zero;
            }


        }

        // Example: ratio 0.1, avoidScale 1 and the anchor pulling gives 0.1 times the flock
        // direction plus 0.9 times the anchor direction.
        return (velocityDir * m_AnchorSwarmRatio + anchorDispDir * (1.0f - m_AnchorSwarmRatio)) * avoidScale;
    }

    private void OnDestroy()
    {
        // Removes this entity from the shared list so other members stop using it; its cluster
        // entry stays in the dictionary.
        m_OwnSwarm.Remove(this);
    }

}
