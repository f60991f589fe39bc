/**
 * Generates the mesh used for the wood plank, can be cut into multiple pieces and recombined.
 * NOTE: Script needs to run in Awake() to ensure mesh is assigned to meshfilter in time for other script to use it in their Start() methods.
 * */
using System.Collections.Generic;
using UnityEngine;

public class WoodMesh : MonoBehaviour
{
	/** Material to set on the renderer.*/
	public Material material;
	/** Transform representing the starting end of the wood along the x-axis.*/
	public Transform leftLimit;
	/** Transform representing the ending end of the wood along the x-axis.*/
	public Transform rightLimit;
	/** Cut image sprite to display on the left end.*/
	public SpriteRenderer leftCutSprite;
	/** Cut image sprite to display on the right end.*/
	public SpriteRenderer rightCutSprite;
	/** Offset distance between the end of the mesh and the cut image on the left end.*/
	public float leftCutSpriteOffset;
	/** Offset distance between the end of the mesh and the cut image on the right end.*/
	public float rightCutSpriteOffset;

	/** Keeps track of whether left cut was made on this wood, i.e. it is the result of two joined pieces of wood.*/
	[HideInInspector] public bool leftCut;
	/** Keeps track of whether right cut was made on this wood, i.e. it is the result of two joined pieces of wood.*/
	[HideInInspector] public bool rightCut;
	/** The height of the plank.*/
	public float height = 1f;
	/** The width of the cut in the wood when it has been cut.*/
	public float cutSize = 0.1f;

	/** UV coordinates in the x-axis representing the cut area of the wood. Used when repeatedly recombining and cutting wood.*/
	float cutU;
	/** UV offset coordinates in the x-axis representing the left cut area of the wood. Used when repeatedly recombining and cutting wood after using image cut sprites instead of vertex gaps for previous cuts.*/
	float leftCutOffsetU;
	/** UV offsset coordinates in the x-axis representing the right cut area of the wood. Used when repeatedly recombining and cutting wood after using image cut sprites instead of vertex gaps for previous cuts.*/
	float rightCutOffsetU;

	/** Calculated width between limits on awake.*/
	float length = 1f;
	public float Length
	{
		get { return length; }
	}

	/** Mesh object for manipulation.*/
	Mesh mesh;

	/** List of UVs, used when regenerating mesh.*/
	List<Vector2> uvs;
	public List<Vector2> UVs
	{
		get { return uvs; }
		set { uvs = value; }
	}

	public bool IsCutWood
	{
		get { return leftCut || rightCut; }
	}

	public void Awake()
	{
		mesh = new Mesh();
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (meshFilter == null)
			meshFilter = gameObject.AddComponent<MeshFilter>();

		meshFilter.mesh = mesh;

		if (leftLimit != null && rightLimit != null)
			length = Mathf.Abs(rightLimit.position.x - leftLimit.position.x);
	}

	/** The mesh made in Awake is not destroyed with the object, so it is destroyed here.*/
	public void OnDestroy()
	{
		Destroy(mesh);
	}

	public void Start()
	{
		MeshRenderer meshRend = GetComponent<MeshRenderer>();
		if (meshRend == null)
			meshRend = gameObject.AddComponent<MeshRenderer>();

		meshRend.material = material;

		GenerateMesh();

		leftCutSprite.gameObject.SetActive(false);
		rightCutSprite.gameObject.SetActive(false);
		if (rightCut)
		{
			// A piece cut on its right shows the left-facing cut sprite at its right end, and vice
			// versa; z is pulled 0.1 forward so the sprite draws over the mesh.
			leftCutSprite.transform.position = new Vector3(transform.position.x + length - leftCutSprite.bounds.size.x*0.5f + leftCutSpriteOffset, transform.position.y, transform.position.z - 0.1f);
			leftCutSprite.gameObject.SetActive(true);
		}
		if (leftCut)
		{
			rightCutSprite.transform.position = new Vector3(transform.position.x + rightCutSprite.bounds.size.x * 0.5f - rightCutSpriteOffset, transform.position.y, transform.position.z - 0.1f);
			rightCutSprite.gameObject.SetActive(true);
		}
	}

	/** Generates the mesh, or regenerates it using existing mesh object with new data, based on the current length. */
	public void GenerateMesh()
	{
		// The same Mesh object is reused, so the filter assigned in Awake keeps pointing at it.
		mesh.Clear();

		List<Vector3> verts = new List<Vector3>();
		List<int> tris = new List<int>();
		float halfHeight = height * 0.5f;

		// Vertices run from x=0 to length in local space, so the transform position is the plank's
		// left end.
		verts.Add(new Vector3(0f, halfHeight));
		verts.Add(new Vector3(length, halfHeight));
		verts.Add(new Vector3(0f, -halfHeight));
		verts.Add(new Vector3(length, -halfHeight));

		// Default UVs cover the full texture; split pieces arrive with their own UVs already set
		// and keep them.
		if (uvs == null)
		{
			uvs = new List<Vector2>();
			uvs.Add(new Vector2(0f, 1f));
			uvs.Add(new Vector2(1f, 1f));
			uvs.Add(new Vector2(0f, 0f));
			uvs.Add(new Vector2(1f, 0f));
		}

		// Indices 0,1 are the top corners and 2,3 the bottom; both triangles share the 0–3
		// diagonal.
		tris.Add(0);
		tris.Add(3);
		tris.Add(2);

		tris.Add(0);
		tris.Add(1);
		tris.Add(3);

		mesh.SetVertices(verts);
		mesh.SetUVs(0, uvs);
		mesh.SetTriangles(tris, 0);

		mesh.RecalculateBounds();
		// Passing true frees the CPU copy, so the mesh cannot be read back after this.
		mesh.UploadMeshData(true);
	}

	/** Splits the wood mesh into two pieces based on a given normalised split position. */
	public WoodMesh[] SplitIntoTwo(float normalisedSplitPosX)
	{
		// Create two new instances of the prefab.
		GameObject woodObjA = Object.Instantiate(gameObject);
		woodObjA.transform.SetParent(transform.parent);

		GameObject woodObjB = Object.Instantiate(gameObject);
		woodObjB.transform.SetParent(transform.parent);

		// Get the woodmesh components on the new two instances.
		WoodMesh woodMeshA = woodObjA.GetComponent<WoodMesh>();
		WoodMesh woodMeshB = woodObjB.GetComponent<WoodMesh>();

		// Set both items to be same as this one.
		woodObjA.name = woodObjB.name = name;
		woodMeshA.material = woodMeshB.material = material;
		woodMeshA.height = woodMeshB.height = height;

		// Update the lengths of both.
		woodMeshA.length = length * normalisedSplitPosX;
		// Example: length 10 split at 0.3 gives 3 and 7 before the cut allowance is removed.
		woodMeshB.length = length - woodMeshA.length;
		// Take half the size of the cut width off the lengths to avoid making the actual wood longer.
		woodMeshA.length -= cutSize * 0.5f + Mathf.Abs(leftCutSpriteOffset);
		// Each side loses half the cut plus its sprite offset, so the two pieces plus the gap
		// still span the original length.
		woodMeshB.length -= cutSize * 0.5f + Mathf.Abs(rightCutSpriteOffset);

		woodMeshA.rightCut = true;
		woodMeshB.leftCut = true;

		// If cutting it the first time, need to grab the uv values of the cut area.
		if (IsCutWood == false)
		{
			// Example: cutSize 0.1 on length 10 gives cutU 0.01.
			cutU = cutSize / length;
			woodMeshA.cutU = cutU;
			woodMeshB.cutU = cutU;
			leftCutOffsetU = leftCutSpriteOffset / length;
			rightCutOffsetU = rightCutSpriteOffset / length;
			woodMeshA.leftCutOffsetU = woodMeshB.leftCutOffsetU = leftCutOffsetU;
			woodMeshA.rightCutOffsetU = woodMeshB.rightCutOffsetU = rightCutOffsetU;
		}

		// Calculate UVs.
		float uvX = Utility.LerpRange(uvs[0].x, uvs[1].x, 0f, 1f, normalisedSplitPosX);
		float uvXMin = uvs[0].x;
		float uvXMax = uvs[1].x;
		float uvXLeftCut = uvX - cutU * 0.5f - leftCutOffsetU;
		float uvXRightCut = uvX + cutU * 0.5f + rightCutOffsetU;
		List<Vector2> uvsA = new List<Vector2>();
		uvsA.Add(new Vector2(uvXMin, 1f));
		uvsA.Add(new Vector2(uvXLeftCut, 1f));
		uvsA.Add(new Vector2(uvXMin, 0f));
		uvsA.Add(new Vector2(uvXLeftCut, 0f));
		List<Vector2> uvsB = new List<Vector2>();
		uvsB.Add(new Vector2(uvXRightCut, 1f));
		uvsB.Add(new Vector2(uvXMax, 1f));
		uvsB.Add(new Vector2(uvXRightCut, 0f));
		uvsB.Add(new Vector2(uvXMax, 0f));

		// Set the UVs.
		woodMeshA.UVs = uvsA;
		woodMeshB.UVs = uvsB;

		// Set positions.
		woodMeshA.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		// Piece B starts after A plus the cut gap and both sprite offsets, matching the UV gap
		// left between them.
		woodMeshB.transform.position = new Vector3(transform.position.x + woodMeshA.length + cutSize + leftCutSpriteOffset + rightCutSpriteOffset, transform.position.y, transform.position.z);

		// Copy scale.
		woodObjA.transform.localScale = woodObjB.transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, transform.localScale.z);

		// Set limit positions.
		woodMeshA.rightLimit.localPosition = new Vector3(woodMeshA.leftLimit.localPosition.x + woodMeshA.length, woodMeshA.rightLimit.localPosition.y, woodMeshA.rightLimit.localPosition.z);
		// Piece B's left end is placed at its local origin, matching the mesh that starts at x=0.
		woodMeshB.leftLimit.localPosition = new Vector3(0f, woodMeshB.leftLimit.localPosition.y, woodMeshB.leftLimit.localPosition.z);
		woodMeshB.rightLimit.localPosition = new Vector3(woodMeshB.leftLimit.localPosition.x + woodMeshB.length, woodMeshB.rightLimit.localPosition.y, woodMeshB.rightLimit.localPosition.z);

		// Destroy this prefab.
		GameObject.Destroy(gameObject);

		// Return both wood meshes.
		WoodMesh[] pieces = new WoodMesh[2];
		pieces[0] = woodMeshA;
		pieces[1] = woodMeshB;

		return pieces;
	}
}
