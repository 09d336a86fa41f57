/*
 * Builds a sagging rope between a slave hardpoint and a master hardpoint to its right. The rope
 * has an edge collider, a quad-strip mesh, and randomly spawned attachments and NPCs. Attach lays
 * out points along a sine sag and must run before anything reads positions, because TotalWidth and
 * the point arrays stay unset until then. Each LateUpdate, actors standing on the rope (weights,
 * recorded by the collision callbacks) pull nearby visual points toward them, and the mesh eases
 * toward those targets. Attachments and NPCs then re-read their positions, and attachments under a
 * weight for long enough detach. OnEnable and OnDisable clear this state so a pooled instance can
 * be reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Rope : PassableCollisionHandler
{
	// Public Inspector properties
	public LayerMask heightTestLayerMask;
	/// <summary>
	/// Target spacing. The point count is floor(width / this) + 1, so a 50-unit span with 5.0 gets
	/// 11 points and 10 segments.
	/// </summary>
	public float distanceBetweenPoints = 5.0f;
	/// <summary>
	/// Slack is sag depth per 100 units of width, so with the defaults a 50-unit span sags between
	/// 1 and 5 units at its midpoint.
	/// </summary>
	public float minSlackness = 2.0f;
	public float maxSlackness = 10.0f;
	public float thickness = 0.25f;
	/// <summary>
	/// Caps how far interior visual points sit above the collider profile; the applied slackness
	/// also limits it.
	/// </summary>
	public float maxRestingHeight = 0.75f;
	public float deformStrength = 150.0f;
	public float deformSpeed = 30.0f;
	/// <summary>
	/// WouldCollide probes from clearanceAbove over each point and reports a hit when the ground
	/// lies within clearanceBelow beneath that point.
	/// </summary>
	public float clearanceAbove = 4.0f;
	public float clearanceBelow = 7.0f;
	/// <summary>
	/// WouldCollide skips points this close to the slave end, and clearanceEndDistance does the
	/// same at the master end.
	/// </summary>
	public float clearanceStartDistance = 10.0f;
	public float clearanceEndDistance = 10.0f;
	public float collisionDepth = -0.1f;
	public RopeAttachment[] attachmentPrefabs;
	/// <summary>
	/// Attachments per 100 units of width, picked at random between the two bounds.
	/// </summary>
	public float minAttachmentDensity = 15f;
	public float maxAttachmentDensity = 25f;
	/// <summary>
	/// Seconds a weight must stay in contact before it can knock off a detachable attachment
	/// beneath it.
	/// </summary>
	public float attachmentTouchMinContactTime = 0.1f;
	public RopeNPCConfig[] npcConfigs;
	public PhysicsMaterial2D physicsMaterial;
	public Material ropeMaterial;

	// Events
	public Action PlayerHitRope;

	// Private variables.
	List<RopeAttachment> m_attachments = new List<RopeAttachment>();
	/// <summary>
	/// Scratch list, so detached attachments are removed from m_attachments only after the loop
	/// over it ends.
	/// </summary>
	private List<RopeAttachment> m_detachList = new List<RopeAttachment>();
	List<RopeNPC> m_attachedNpcs = new List<RopeNPC>();
	/// <summary>
	/// One entry per actor in ground contact, added by CollisionEnter or CollisionStay and removed
	/// on CollisionExit.
	/// </summary>
	List<Weight> m_weights = new List<Weight>();
	EdgeCollider2D m_edgeCollider;
	/// <summary>
	/// Same array handed to the edge collider. Point i has x = i * width / segmentCount, which
	/// InterpolateColliderHeightLocal relies on to index it directly.
	/// </summary>
	Vector2[] m_edgeColliderPoints;
	/// <summary>
	/// Time.time of the last mesh rebuild; it stays unchanged while the rope is at rest.
	/// </summary>
	float m_lastModifiedTime = 0.0f;

	class RopePoint
	{
		/// <summary>
		/// Where the point is heading this frame: the collider profile plus resting height, pulled
		/// toward the nearest weight.
		/// </summary>
		public Vector2 targetLocalPos;
		/// <summary>
		/// Drawn position, eased toward the target in UpdateMesh; the mesh and attachment heights
		/// read this.
		/// </summary>
		public Vector2 dynamicLocalPos;
		/// <summary>
		/// Lift above the collider, zero at both ends and largest mid-span.
		/// </summary>
		public float restingHeightAboveCollider;
	}

	class Weight
	{
		public Actor actor;
		public Vector2 contactPosition;
		/// <summary>
		/// The actor's x relative to the rope, paired with the collider height at that x, so
		/// nearness is judged against the unlifted profile.
		/// </summary>
		public Vector2 interpolatedLocalPos;
		public float contactStartTime;
		public float contactDuration;
	}

	RopeHardpointMaster m_master;
	bool m_hasSlavePosition;
	Vector3 m_slavePosition;
	/// <summary>
	/// Sag depth chosen in Attach; WouldCollide uses the maxSlackness worst case instead.
	/// </summary>
	float m_appliedSlackness;

	RopePoint[] m_ropePoints;

	// Mesh vars.
	GameObject m_visuals;
	MeshFilter m_meshFilter;
	Mesh m_mesh;
	Vector3[] m_vertices;
	int[] m_triangles;
	Vector2[] m_uvs;

	public string Category { get { return category; } }

	public float LastModifiedTime { get { return m_lastModifiedTime; } }

	/// <summary>
	/// Gets the distance between the master position and slave position.
	/// </summary>
	/// <value>The total width in world units.</value>
	public float TotalWidth
	{
		// Positive when the master is to the right of the slave. It is zero before Attach, after
		// OnEnable resets, or once the master object is destroyed.
		get { return m_hasSlavePosition && m_master ? m_master.transform.position.x - m_slavePosition.x : 0.0f; }
	}

	/// <summary>
	/// Attach calls CreateTrigger itself once the edge collider has its points.
	/// </summary>
	protected override bool CreateTriggerOnAwake { get { return false; } }

	/// <summary>
	/// Tests a prospective span without attaching, using maxSlackness so the deepest possible sag
	/// is checked. Only interior points between the start and end clearance distances are tested.
	/// Example: a point at y 10 is probed from y 14; ground at 5 gives 14 - 5 = 9, which is within
	/// 4 + 7 = 11, so the span reports a collision.
	/// </summary>
	public bool WouldCollide(Vector3 masterPos, Vector3 slavePos)
	{
		// If the terrain doesn't exist, fail now.
		Terrain terrain = Terrain.Instance;
		if (!terrain)
		{
			return false;
		}

		int pointCount = CalculatePointCount(masterPos.x - slavePos.x) - 1;
		if (pointCount < 2)
		{
			return false;
		}

		// Generate a point list with the same equations as Attach, then test each point's clearance against the ground height below it.
		Vector3 startToEnd = masterPos - slavePos;
		float end = startToEnd.x - clearanceEndDistance;
		float appliedSlackness = maxSlackness * startToEnd.x / 100f;

		for (int i = 1; i < pointCount - 1; i++)
		{
			Vector3 localPos = CalculatePointLocalPosition(startToEnd, i, pointCount, appliedSlackness);
			if (localPos.x > clearanceStartDistance && localPos.x < end)
			{
				Vector3 pos = localPos + slavePos;
				pos.y += clearanceAbove;

				float groundHeight = 0.0f;
				// Points with no ground found beneath the probe count as clear.
				if (PhysicsManager.Instance.GetDynamicHeight(pos, heightTestLayerMask, ref groundHeight))
				{
					if (pos.y - groundHeight <= clearanceAbove + clearanceBelow)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Lerps x between slave and master and offsets the slave height by the eased rope curve. Half
	/// the thickness is subtracted because the mesh hangs its full thickness below each point,
	/// which puts the result on the rope's center line.
	/// </summary>
	public Vector3 CalculateAttachmentPosition(float xPercent)
	{
		Vector3 outPos = Vector3.zero;

		outPos.x = Mathf.Lerp(m_slavePosition.x, m_master.transform.position.x, xPercent);
		outPos.y = m_slavePosition.y + InterpolateDynamicHeightLocal(xPercent) - (thickness * 0.5f);
		outPos.z = transform.position.z;

		return outPos;
	}

	public Quaternion CalculateAttachmentRotation(float xPercent, float attachmentRadius)
	{
		// Samples the rope a small fraction either side, radius over width with a floor of 0.01; a
		// 0.5 radius on a 25-unit rope samples at plus and minus 0.02. The normal of that chord
		// becomes the up direction.
		float globalXDelta = Mathf.Max(0.01f, attachmentRadius / TotalWidth);
		Vector2 preRotPoint = CalculateAttachmentPosition(xPercent - globalXDelta);
		Vector2 postRotPoint = CalculateAttachmentPosition(xPercent + globalXDelta);
		Vector2 up;
		GeometryUtils.CalculateNormal(preRotPoint, postRotPoint, out up);
		return GeometryUtils.QuaternionFromUp(up);
	}

	private int CalculatePointCount(float width)
	{
		return CalculateSegmentCount(width) + 1;
	}

	private int CalculateSegmentCount(float width)
	{
		return Mathf.FloorToInt(width / distanceBetweenPoints);
	}

	/// <summary>
	/// Finds the first point at or past the requested x by linear search, then lerps height from
	/// the point before it. At xPercent 0 both indices land on point 0, and the 0.01 floor on the
	/// divisor keeps t at 0 instead of dividing by zero.
	/// </summary>
	float InterpolateDynamicHeightLocal(float xPercent)
	{
		if (m_ropePoints.Length < 2)
		{
			return 0.0f;
		}

		float globalX = TotalWidth * xPercent;
		int nextIndex = 0;
		for (; nextIndex < m_ropePoints.Length - 1; nextIndex++)
		{
			if (m_ropePoints[nextIndex].dynamicLocalPos.x >= globalX)
			{
				break;
			}
		}

		int prevIndex = Mathf.Max(0, nextIndex - 1);
		Vector2 prevPoint = m_ropePoints[prevIndex].dynamicLocalPos;
		Vector2 nextPoint = m_ropePoints[nextIndex].dynamicLocalPos;
		float t = Mathf.Clamp01((globalX - prevPoint.x) / Mathf.Max(0.01f, nextPoint.x - prevPoint.x));
		return Mathf.Lerp(prevPoint.y, nextPoint.y, t);
	}

	/// <summary>
	/// Indexes directly, unlike the dynamic lookup, because collider points are evenly spaced.
	/// Example: width 50 with 10 segments gives 5-unit segments, so x 12 picks points 2 and 3 with
	/// t = (12 - 10) / 5 = 0.4. Clamping keeps nextIndex in range at xPercent 1.
	/// </summary>
	float InterpolateColliderHeightLocal(float xPercent)
	{
		if (m_edgeColliderPoints.Length < 2)
		{
			return 0.0f;
		}

		float globalX = TotalWidth * xPercent;
		int segmentCount = CalculateSegmentCount(TotalWidth);
		float segmentWidth = TotalWidth / segmentCount;
		int prevIndex = Mathf.Clamp(Mathf.FloorToInt(globalX / segmentWidth), 0, m_edgeColliderPoints.Length - 2);
		int nextIndex = prevIndex + 1;
		Vector2 prevPoint = m_edgeColliderPoints[prevIndex];
		Vector2 nextPoint = m_edgeColliderPoints[nextIndex];
		float t = Mathf.Clamp01((globalX - prevPoint.x) / Mathf.Max(0.01f, nextPoint.x - prevPoint.x));
		return Mathf.Lerp(prevPoint.y, nextPoint.y, t);
	}

	/// <summary>
	/// Lays point i along the straight slave-to-master line and sinks it by sin(t * 180 degrees)
	/// times the slackness. The ends stay on the line and the midpoint sags the full amount; with
	/// 11 points, i = 5 gives t = 0.5 and the full sag.
	/// </summary>
	static Vector3 CalculatePointLocalPosition(Vector3 startToEnd, int segmentIndex, int segmentCount, float appliedSlackness)
	{
		float normalizedSegmentIndex = (float)segmentIndex / (float)(segmentCount - 1);
		Vector3 localPos = startToEnd * normalizedSegmentIndex;
		float angle = Mathf.Lerp(0, 180, normalizedSegmentIndex);
		float slackY = Mathf.Sin(angle * Mathf.Deg2Rad) * appliedSlackness;
		localPos.y -= slackY;
		return localPos;
	}

	/// <summary>
	/// Uses the same sine shape as the sag, scaled by the smaller of maxRestingHeight and the
	/// applied slackness, so a shallow rope never lifts more than it sags.
	/// </summary>
	private float CalculateRestingHeight(int pointIndex, int pointCount)
	{
		float t = (float)pointIndex / (float)(pointCount - 1);
		float restingHeight = Mathf.Sin(Mathf.Lerp(0, 180, t) * Mathf.Deg2Rad);
		return Mathf.Min(maxRestingHeight, m_appliedSlackness) * restingHeight;
	}

	#region Attachment

	/// <summary>
	/// Rebuilds everything for a new span, and returns without change when the span holds fewer
	/// than two points. m_master and the slave position are set before InitMesh because InitMesh
	/// and attachment placement read TotalWidth. Slackness is random per call, so each Attach gives
	/// a different sag.
	/// </summary>
	public void Attach(RopeHardpointMaster master, RopeHardpointSlave slave)
	{
		// Generate geometry.
		int pointCount = CalculatePointCount(master.transform.position.x - slave.transform.position.x);
		if (pointCount < 2)
		{
			return;
		}
		Vector2[] points = new Vector2[pointCount];
		m_ropePoints = new RopePoint[pointCount];
		Vector3 startToEnd = master.transform.position - slave.transform.position;
		m_appliedSlackness = UnityEngine.Random.Range(minSlackness, maxSlackness) * startToEnd.x / 100f;
		for (int i = 0; i < pointCount; i++)
		{
			Vector3 localPos = CalculatePointLocalPosition(startToEnd, i, pointCount, m_appliedSlackness);

			// Set up the collider point.
			points[i] = localPos;

			// Set up the rope point.
			RopePoint ropePoint = new RopePoint();
			ropePoint.restingHeightAboveCollider = CalculateRestingHeight(i, pointCount);
			ropePoint.targetLocalPos = localPos;
			ropePoint.dynamicLocalPos = localPos;
			// Visual points start lifted above the collider, so they begin at rest.
			ropePoint.dynamicLocalPos.y += ropePoint.restingHeightAboveCollider;
			m_ropePoints[i] = ropePoint;
		}

		// Assign geometry to the local collider.
		m_edgeCollider.points = points;
		m_edgeColliderPoints = points;

		// Set up the mesh.
		m_master = master;
		m_hasSlavePosition = true;
		m_slavePosition = slave.transform.position;
		InitMesh();
		// Forced so the vertices are written even though no point has moved yet.
		UpdateMesh(true);

		// Set the collision depth.
		Vector3 pos = gameObject.transform.position;
		pos.z = collisionDepth;
		transform.position = pos;

		// Notify the slave.
		slave.OnAttached();

		// Create the rope collision box.
		CreateTrigger();

		// Create Attachments.
		CreateAttachments();

		// Create NPCs.
		CreateNPCs();
	}

	void CreateAttachments()
	{
		// Clears attachments from any earlier Attach before spawning new ones.
		m_attachments.ForEach(a => { Pool.Despawn(a.gameObject); });
		m_attachments.Clear();

		if (attachmentPrefabs.Length > 0)
		{
			float density = UnityEngine.Random.Range(minAttachmentDensity, maxAttachmentDensity);
			// Example: density 20 on a 50-unit span gives floor(10) = 10 attachments.
			int attachmentCount = Mathf.FloorToInt(density * TotalWidth / 100);

			for (int i = 0; i < attachmentCount; i++)
			{
				// The integer overload of Range excludes the upper bound, so every index is valid.
				int prefabIndex = (int)UnityEngine.Random.Range(0, attachmentPrefabs.Length);
				RopeAttachment prefab = attachmentPrefabs[prefabIndex];
				RopeAttachment attachment = TransformUtils.Instantiate(prefab, transform.parent, true, true);
				attachment.AttachToRope(this, UnityEngine.Random.Range(0, 1f));
				m_attachments.Add(attachment);
			}
		}

		UpdateAttachments();
	}

	void CreateNPCs()
	{
		m_attachedNpcs.ForEach(o => { Pool.Despawn(o.gameObject); });
		m_attachedNpcs.Clear();

		for (int i = 0; i < npcConfigs.Length; i++)
		{
			RopeNPCConfig config = npcConfigs[i];
			// A spawnChance of 0.5 skips the config about half the time.
			if (UnityEngine.Random.value > config.spawnChance)
			{
				continue;
			}
			RopeNPC prefab = config.prefab;
			int spawnCount = config.spawnCount.GetRandomValue();
			for (int j = 0; j < spawnCount; j++)
			{
				RopeNPC ropeNpc = TransformUtils.Instantiate(prefab, transform.parent, true, true);
				ropeNpc.AssignRope(this, UnityEngine.Random.Range(0, 1f));
				m_attachedNpcs.Add(ropeNpc);
			}
		}

		UpdateAttachedNPCs();
	}

	#endregion

	#region Visuals

	protected void InitMesh()
	{
		// One quad per segment, matching the point-pairs UpdateMesh loops over. A null m_mesh left
		// by this early return makes UpdateMesh do nothing.
		int quadCount = CalculateSegmentCount(TotalWidth);
		if (quadCount < 1)
		{
			return;
		}

		// Add GameObject and provided component.
		m_visuals = new GameObject("Rope Mesh");
		m_visuals.transform.parent = transform;
		m_visuals.transform.localPosition = Vector3.zero;
		m_meshFilter = m_visuals.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = m_visuals.AddComponent<MeshRenderer>();
		meshRenderer.material = ropeMaterial;

		// Set up geometry.
		m_vertices = new Vector3[quadCount * 4];
		m_triangles = new int[quadCount * 6];
		m_uvs = new Vector2[m_vertices.Length];
		int triangleIndex = 0;
		for (int i = 0; i < quadCount; i++)
		{
			// Triangle definitions.
			int offset = i * 4;
			m_triangles[triangleIndex++] = offset + 0;
			m_triangles[triangleIndex++] = offset + 2;
			m_triangles[triangleIndex++] = offset + 1;
			m_triangles[triangleIndex++] = offset + 1;
			m_triangles[triangleIndex++] = offset + 2;
			m_triangles[triangleIndex++] = offset + 3;

			// Set up UVs.
			m_uvs[offset + 0] = new Vector2(0, 1);
			m_uvs[offset + 1] = new Vector2(0, 0);
			m_uvs[offset + 2] = new Vector2(1, 1);
			m_uvs[offset + 3] = new Vector2(1, 0);
		}

		// Create Mesh.
		m_mesh = new Mesh();
		m_mesh.MarkDynamic();
		m_mesh.vertices = m_vertices;
		m_mesh.triangles = m_triangles;
		m_mesh.uv = m_uvs;
		m_meshFilter.mesh = m_mesh;
	}

	/// <summary>
	/// Refreshes each weight from its actor's current x rather than the stored contact point, and
	/// updates how long the contact has lasted.
	/// </summary>
	protected void UpdateWeights()
	{
		for (int i = 0; i < m_weights.Count; i++)
		{
			Weight weight = m_weights[i];
			float offsetX = weight.actor.transform.position.x - transform.position.x;
			float offsetY = InterpolateColliderHeightLocal(offsetX / TotalWidth);
			weight.interpolatedLocalPos.Set(offsetX, offsetY);
			weight.contactDuration = Time.time - weight.contactStartTime;
		}
	}

	protected void UpdateMesh(bool forceUpdateMesh = false)
	{
		if (!m_mesh)
		{
			return;
		}

		// Update target positions.
		m_ropePoints[0].targetLocalPos = m_edgeColliderPoints[0];
		m_ropePoints[m_ropePoints.Length - 1].targetLocalPos = m_edgeColliderPoints[m_edgeColliderPoints.Length - 1];
		for (int i = 1; i < m_ropePoints.Length - 1; i++)
		{
			int colliderIndex = Mathf.Min(i, m_edgeColliderPoints.Length - 1);
			Vector2 basePos = m_edgeColliderPoints[colliderIndex] + new Vector2(0, m_ropePoints[i].restingHeightAboveCollider);

			// Find the closest weight.
			Weight closestWeight = null;
			float distSqrd = -1.0f;
			// Only the nearest weight, by squared distance, bends each point.
			for (int j = 0; j < m_weights.Count; j++)
			{
				Weight weight = m_weights[j];
				Vector2 toWeight = weight.interpolatedLocalPos - basePos;
				if (distSqrd < 0.0f || toWeight.sqrMagnitude < distSqrd)
				{
					closestWeight = weight;
					distSqrd = toWeight.sqrMagnitude;
				}
			}

			if (closestWeight != null)
			{
				Vector2 toWeight = closestWeight.interpolatedLocalPos - basePos;
				// The pull fraction is deformStrength over squared distance, with the squared
				// distance floored at 1 and the fraction capped at 0.96. With strength 150, a
				// weight 20 units away pulls 150 / 400 = 0.375 of the way; at 10 units, 1.5 caps
				// to 0.96.
				distSqrd = Mathf.Max(distSqrd, 1f);
				basePos += toWeight * Mathf.Min(0.96f, deformStrength / distSqrd);
			}

			m_ropePoints[i].targetLocalPos = basePos;
		}

		// Inch towards the target.
		bool didMove = false;
		for (int i = 1; i < m_ropePoints.Length - 1; i++)
		{
			Vector2 toTarget = m_ropePoints[i].targetLocalPos - m_ropePoints[i].dynamicLocalPos;
			// Gaps under about 0.07 units are left alone, so a settled rope stops rebuilding the
			// mesh. At 60 fps with speed 30, each move closes half the remaining gap.
			if (toTarget.sqrMagnitude > 0.005f)
			{
				m_ropePoints[i].dynamicLocalPos = m_ropePoints[i].dynamicLocalPos + toTarget * (deformSpeed * Time.deltaTime);
				didMove = true;
			}
		}

		// Rebuild the mesh if we moved the rope.
		if (didMove || forceUpdateMesh)
		{
			Vector2 vUp = new Vector2(0, 0);
			// The top edge sits on the point and the bottom edge a thickness below it.
			Vector2 vDown = new Vector2(0, -thickness);
			for (int i = 0; i < m_ropePoints.Length - 1; i++)
			{
				int offset = i * 4;
				m_vertices[offset + 0] = m_ropePoints[i + 0].dynamicLocalPos + vUp;
				m_vertices[offset + 1] = m_ropePoints[i + 0].dynamicLocalPos + vDown;
				m_vertices[offset + 2] = m_ropePoints[i + 1].dynamicLocalPos + vUp;
				m_vertices[offset + 3] = m_ropePoints[i + 1].dynamicLocalPos + vDown;
			}
			m_mesh.vertices = m_vertices;
			// Bounds must follow the moved vertices for renderer culling to stay correct.
			m_mesh.RecalculateBounds();
			m_lastModifiedTime = Time.time;
		}
	}

	/// <summary>
	/// Moves each attachment with the rope, then detaches those that can detach when a weight
	/// within their radius in x has been in contact for at least attachmentTouchMinContactTime.
	/// Example: an attachment 20 units from the slave with radius 0.5 is hit by a weight whose x
	/// lies between 19.5 and 20.5.
	/// </summary>
	private void UpdateAttachments()
	{
		m_detachList.Clear();

		for (int i = 0; i < m_attachments.Count; i++)
		{
			RopeAttachment attachment = m_attachments[i];
			attachment.OnRopeUpdate();

			if (attachment.CanDetach)
			{
				float attachmentXOffset = attachment.transform.position.x - m_slavePosition.x;
				for (int j = 0; j < m_weights.Count; j++)
				{
					// Get the x position of the weight.
					Vector2 weightXPosition = m_weights[j].interpolatedLocalPos;
					if (m_weights[j].contactDuration >= attachmentTouchMinContactTime &&
						weightXPosition.x >= attachmentXOffset - attachment.AttachmentRadius &&
						weightXPosition.x <= attachmentXOffset + attachment.AttachmentRadius)
					{
						m_detachList.Add(attachment);
						break;
					}
				}
			}
		}

		// Done after the scan, so m_attachments is not changed while it is being iterated.
		for (int i = 0; i < m_detachList.Count; i++)
		{
			RopeAttachment attachment = m_detachList[i];
			attachment.DetachFromRope();
			m_attachments.Remove(attachment);
		}

		m_detachList.Clear();
	}

	private void UpdateAttachedNPCs()
	{
		// NPCs that left the rope are dropped from the list without being despawned.
		m_attachedNpcs.RemoveAll(obj => !obj.IsAttachedToRope);
		for (int i = 0; i < m_attachedNpcs.Count; i++)
		{
			m_attachedNpcs[i].OnRopeUpdate();
		}
	}

	#endregion

	protected override void Awake()
	{
		m_edgeCollider = gameObject.AddComponent<EdgeCollider2D>();
		m_edgeCollider.sharedMaterial = physicsMaterial;
		base.Awake();
	}

	private void OnEnable()
	{
		// Clears span state for a pooled instance, so TotalWidth reads 0 until the next Attach.
		m_master = null;
		m_hasSlavePosition = false;
		m_slavePosition = Vector3.zero;
		m_weights.Clear();
	}

	private void OnDisable()
	{
		// Destroy the mesh and clear the last pointer.
		if (m_visuals)
		{
			// The next Attach builds a fresh mesh object through InitMesh.
			Destroy(m_visuals);
			m_visuals = null;
		}

		m_weights.Clear();

		// Remove all attachments.
		m_attachments.ForEach(a => { Pool.Despawn(a.gameObject); });
		m_attachments.Clear();

		// Remove attached NPCs
		m_attachedNpcs.ForEach(a => { Pool.Despawn(a.gameObject); });
		m_attachedNpcs.Clear();
	}

	/// <summary>
	/// Order matters: weights are refreshed first so the mesh bends toward current actor positions,
	/// then attachments and NPCs read the updated curve and contact durations.
	/// </summary>
	private void LateUpdate()
	{
		UpdateWeights();
		UpdateMesh();
		UpdateAttachments();
		UpdateAttachedNPCs();
	}

	#region Collisions

	/// <summary>
	/// The actor collided with us.
	/// </summary>
	/// <param name="actor">The collider.</param>
	public override void CollisionEnter(Actor actor, Actor.ContactInfo contactInfo)
	{
		// Ignore non-ground contacts.
		if (!contactInfo.isGroundContact)
		{
			return;
		}

		// Check if the weight already exists.
		Weight weight = m_weights.Find(w => w.actor == actor);
		// A repeat Enter from the same actor only refreshes its contact point. PlayerHitRope fires
		// once per new weight, and only when the actor has a Player component.
		if (weight == null)
		{
			// Add a new weight.
			weight = new Weight();
			weight.actor = actor;
			weight.contactStartTime = Time.time;
			m_weights.Add(weight);

			// Check collision is actually a player collision.
			if (actor.GetComponent<Player>() && PlayerHitRope != null)
			{
				PlayerHitRope();
			}
		}

		// Set the contact information.
		weight.contactPosition = contactInfo.position;
	}

	/// <summary>
	/// The actor stayed in our collider.
	/// </summary>
	/// <param name="actor">The collider.</param>
	public override void CollisionStay(Actor actor, Actor.ContactInfo contactInfo)
	{
		// Ignore non-ground contacts.
		if (!contactInfo.isGroundContact)
		{
			return;
		}

		// Check if the weight already exists.
		Weight weight = m_weights.Find(w => w.actor == actor);
		// Stay also creates a weight, so a contact that was not a ground contact on entry still
		// counts once it becomes one, but it never raises PlayerHitRope.
		if (weight == null)
		{
			// Add a new weight.
			weight = new Weight();
			weight.actor = actor;
			weight.contactStartTime = Time.time;
			m_weights.Add(weight);
		}

		// Set the contact information.
		weight.contactPosition = contactInfo.position;
	}

	/// <summary>
	/// The actor exited our collider.
	/// </summary>
	/// <param name="actor">The collider.</param>
	public override void CollisionExit(Actor actor, Actor.ContactInfo contactInfo)
	{
		// Check if the weight already exists.
		Weight weight = m_weights.Find(w => w.actor == actor);
		// Exit removes the weight whether or not the contact was a ground contact.
		if (weight != null)
		{
			// Remove the weight.
			m_weights.Remove(weight);
		}
	}

	#endregion

	[Serializable]
	public class RopeNPCConfig
	{
		public RopeNPC prefab;
		public float spawnChance = 0.5f;
		public IntRange spawnCount = new IntRange(1, 1);
	}
}
