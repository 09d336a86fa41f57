using UnityEngine;

/// <summary>
/// The sea threat: a wave that rises to its full height after it spawns and chases like any
/// threat. The ocean shapes its surface from CurrentHeight, with CurrentHeightOffset on the head.
/// </summary>
public class Tsunami : Threat
{
	public static new Tsunami Instance;

	public float height = 20;
	public float headHeight = 5;
	public float riseSpeed = 5;

	private float m_currentHeight;

	public float CurrentHeight { get { return m_currentHeight; } }
	// The head grows with the wave, so a wave at half height has half its head.
	public float CurrentHeightOffset { get { return headHeight * m_currentHeight / height; } }

	/// <summary>
	/// Heights are world heights, as the ocean's are, so the wave takes what lies behind it and
	/// below its head.
	/// </summary>
	public override bool Contains(Vector3 position)
	{
		return base.Contains(position) && position.y <= m_currentHeight + CurrentHeightOffset;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Instance = this;
		m_currentHeight = 0;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (Instance == this)
			Instance = null;
	}

	protected override void Update()
	{
		base.Update();
		m_currentHeight = Mathf.MoveTowards(m_currentHeight, height, riseSpeed * Time.deltaTime);
	}
}
