/*
 * A draggable weight whose SetMass keeps the field, the Rigidbody2D mass and the label in step.
 * While dragged it is kinematic with its collider off, and release restores physics.
 */
using UnityEngine;

public class Weight : Draggable
{
	public float mass;
	public TextMesh massText;

	public Rigidbody2D RigidBody { get { return rBody; } }
	public Collider2D Collider { get { return collider; } }

	protected Rigidbody2D rBody;
	protected Collider2D collider;
	
	private float prevMass = -1;

	/// <summary>
	/// Caching here lets SetMass work when the controller calls it right after Instantiate.
	/// </summary>
	public void Awake()
	{
		rBody = GetComponent<Rigidbody2D>();
		collider = GetComponent<Collider2D>();
	}

	public override void Start()
	{
		base.Start();

		SetMass(mass);
	}

	public void SetMass(float mass)
	{
		this.mass = mass;

		rBody.mass = mass;
		massText.text = mass.ToString("##0.##");
	}

	protected override void StartDrag(Vector3 pos)
	{
		rBody.isKinematic = true;
		collider.enabled = false;

		AudioManager.Play("sfx_minigames_generic_tap");
		base.StartDrag(pos);
	}

	protected override void StopDrag()
	{
		rBody.isKinematic = false;
		collider.enabled = true;
		
		AudioManager.Play("sfx_minigames_generic_release");
		base.StopDrag();
	}
}
