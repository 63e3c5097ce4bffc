using UnityEngine;
using UnityEngine.Rendering;
#pragma warning disable 162

namespace Character
{
	[RequireComponent(typeof(CharacterManager))]
	public class CharacterFur : MonoBehaviour
	{
		[SerializeField, Tooltip("Amount of shells prescribed for fureffect.")]
		int shellAmount = 10;

		[SerializeField, HideInInspector] int[] partsTriMap;
		[SerializeField, HideInInspector] int[] partsVxLength;
		[SerializeField, HideInInspector] bool[] furExcludeMap;

		[SerializeField, HideInInspector] GameObject fur;
		[SerializeField, HideInInspector] int[] triangles;
		[SerializeField, HideInInspector] Mesh furMesh;
		[SerializeField, HideInInspector] int[] trianglesApplied;
		[SerializeField, HideInInspector] int indicesUsed;
		[SerializeField, HideInInspector] string error;
		[SerializeField, HideInInspector] bool[] isPartActiveLast;

		#region Fur
		public bool[] FurExcludeMap => furExcludeMap;
		public GameObject Fur => fur;
		public int[] Triangles => triangles;
		public Mesh FurMesh => furMesh;

		public void FurUpdate(CharacterManager cm, bool isForced)
		{
			if (cm.IsFurApplied && fur)
			{
				// Allocate if we have no record of the last active parts yet.
				if (isPartActiveLast is null || isPartActiveLast.Length < 1)
				{
					// Starts all false, so the first update after allocation flags every active
					// part that has fur.
					isPartActiveLast = new bool[cm.IsPartActive.Length];
				}

				// Hide parts in MESH based on "IsPartActive" array which is set per
				// this component's reporting endpoint.
				bool reFurning = false;
				for (int l = cm.IsPartActive.Length, i = 0; i < l; i++)
				{
					// Only parts that own fur vertices can change the fur mesh, so toggling a part
					// without fur never triggers a rewrite.
					if (isPartActiveLast[i] != cm.IsPartActive[i] && partsVxLength[i] > 0)
					{
						isPartActiveLast[i] = cm.IsPartActive[i];
						reFurning = true;
					}
				}
				if (reFurning || isForced)
				{
					FurRewriteTriangles(cm);
				}
			}
		}

		void FurRewriteTriangles(CharacterManager cm)
		{
			if (trianglesApplied is null || trianglesApplied.Length < 1)
			{
				// Allocate as much as this character technically can.
				trianglesApplied = new int[cm.TrianglesMaxFur * 3];
			}

			error = "";

			int k = 0;
			for (int l = cm.IsPartActive.Length, i = 0; i < l; i++)
			{
				if (cm.IsPartActive[i])
				{
					int start = i > 0 ? partsTriMap[i] : 0;
					int stop = i + 1 < l ? partsTriMap[i + 1] : triangles.Length;

					// We don't continue writing to the buffer way outside of its limits.
					if (k + stop - start < trianglesApplied.Length)
					{
						for (int j = partsTriMap[i]; j < stop; j++)
						{
							trianglesApplied[k] = triangles[j];
							k++;
						}
					}
					else
					{
						// So long as our fur GameObject with SkinMeshRenderer exists,
						// we have a way to visually indicate the overflow to the end
						// user.
						error = $"Character \"{name}\" requires a greater fur triangle buffer. Forcing pink!\n";
						fur.GetComponent<SkinnedMeshRenderer>().material = null;
						break;
					}
				}
			}
			if (error.Length > 0)
			{
				Debug.LogWarning(error);
			}

			// Clear out triangles not used if relevant.
			if (k < indicesUsed)
			{
				// Stale indices left from a larger earlier set become 0,0,0, a degenerate triangle
				// that draws nothing, so the fixed-length buffer can be assigned whole.
				for (int j = k; j < indicesUsed; j++)
				{
					trianglesApplied[j] = 0;
				}
			}

			indicesUsed = k;

			if (!furMesh)
			{
				// If the mesh reference is missing, it is taken back from the fur renderer.
				furMesh = fur.GetComponent<SkinnedMeshRenderer>().sharedMesh;
			}

			furMesh.triangles = trianglesApplied;
		}

		public void FurPrepare(CharacterManager cm)
		{
			if (!fur)
			{
				fur = cm.FindInObject(gameObject, "__fur");
			}
			if (fur)
			{
				// Removes any earlier fur object so preparing again does not leave duplicates.
				DestroyImmediate(fur);
			}

			if (cm.IsFurApplied)
			{
				fur = new GameObject("__fur");
				fur.transform.parent = transform;
				SkinnedMeshRenderer smr = fur.AddComponent<SkinnedMeshRenderer>();
				smr.quality = SkinQuality.Bone4;
				smr.lightProbeUsage = LightProbeUsage.Off;
				smr.reflectionProbeUsage = ReflectionProbeUsage.Off;
				smr.shadowCastingMode = ShadowCastingMode.Off;
				smr.receiveShadows = false;
				smr.sharedMaterial = cm.FurMat;
				SkinnedMeshRenderer src = cm.Character.GetComponent<SkinnedMeshRenderer>();
				smr.bones = src.bones;
				smr.rootBone = src.rootBone;
				var smrs = cm.Source.GetComponentsInChildren<SkinnedMeshRenderer>();
				int lp = smrs.Length;
				int startOffset = 0;

				// Because we excluded bald mode from applyFur man permittance,
				// we should always use better and better character representations...
				// Therefore we don't need to adjust MESH as the user changes character parts
				// to enable, disable or restore fur on the constituent parts.
				for (int i = 0; i < lp; i++)
				{
					startOffset += smrs[i].sharedMesh.vertexCount;
				}
				// True marks a vertex that receives fur; with no FurExclude texture every vertex
				// gets fur.
				furExcludeMap = new bool[startOffset];
				for (int i = 0; i < startOffset; i++)
				{
					furExcludeMap[i] = true;
				}
				startOffset = 0;
				if (cm.FurExclude)
				{
					for (int i = 0; i < lp; i++)
					{
						var cp = smrs[i].GetComponent<CharacterPart>();
						Vector2 sl = cp.AtlasSlots;
						Vector2 lt = cp.AtlasOffset;
						Vector2 oUV = new(1.0f / sl.x, 1.0f / sl.y);

						// Same atlas transform as in the main loop, so the exclusion texture is
						// sampled at the UVs the fur mesh will use. With AtlasSlots (2,2) and
						// AtlasOffset (1,1), oUV is (0.5,0.5) and the offset becomes (1,1.5).
						lt.x += oUV.x * (lt.x - 1.0f);
						lt.y += oUV.y * (sl.y - lt.y);

						var uv1 = smrs[i].sharedMesh.uv;
						for (int l = uv1.Length, j = 0; j < l; j++)
						{
							var nuv = Vector2.zero;
							nuv.x = uv1[j].x * oUV.x + lt.x;
							nuv.y = uv1[j].y * oUV.y + lt.y;
							var c = cm.FurExclude.GetPixelBilinear(nuv.x, nuv.y);
							// A vertex keeps fur only where the texture's red channel is above
							// zero.
							furExcludeMap[startOffset] = (c.r > 0.0f ? true : false);
							startOffset++;
						}
					}
				}

				// Vertexcount for whole fur mesh.
				int va = 0;
				startOffset = 0;
				int maxMeshVertexCount = 0;
				for (int i = 0; i < lp; i++)
				{
					int cmvc = smrs[i].sharedMesh.vertexCount;
					if (cmvc > maxMeshVertexCount)
						maxMeshVertexCount = cmvc;
					for (int j = 0; j < cmvc; j++)
					{
						if (furExcludeMap[startOffset])
						{
							va++;
						}
						startOffset++;
					}
				}
				// With 100 fur vertices and 10 shells this allocates 1000 vertices.
				int vertexBuffAmount = va * shellAmount;

				Vector3[] vertices = new Vector3[vertexBuffAmount];
				Vector3[] normals = new Vector3[vertexBuffAmount];
				Color[] colors = new Color[vertexBuffAmount];
				Vector2[] uvs = new Vector2[vertexBuffAmount];
				BoneWeight[] boneweights = new BoneWeight[vertexBuffAmount];
				int[,] vertexMap = new int[lp, maxMeshVertexCount];
				Matrix4x4[] bindposes = new Matrix4x4[cm.GoodBones.Length];
				partsVxLength = new int[lp];
				// Sized to the character's maximum, not to the current triangles, so later
				// rewrites never reallocate.
				trianglesApplied = new int[cm.TrianglesMaxFur * 3];

				startOffset = 0;
				int freshCounter = 0;

				// This Is the Great Pumpkin Method.
				for (int i = 0; i < lp; i++)
				{
					// Bone names that match nothing in GoodBones stay at index 0.
					int[] cctogr = new int[cm.GoodBones.Length];
					// ^ I called it this because this is a BONE INDEX lookup table.
					// It converts the index from the other mesh to a "good-ered" one,
					// based on the given order created.
					//
					// THIS IS NOT THE THING WITH THE CHARACTER NODES.
					var boneTransforms = smrs[i].bones;
					string bname = "";
					int tfLength = boneTransforms.Length;
					for (int ci = 0; ci < tfLength; ci++)
					{
						bname = boneTransforms[ci].name;
						int length = cm.GoodBones.Length;
						for (int ki = 0; ki < length; ki++)
						{
							if (bname == cm.GoodBones[ki])
							{
								cctogr[ci] = ki;
								break;
							}
						}
					}
					// Bind the poses, etc.
					var cmBinds = smrs[i].sharedMesh.bindposes;
					for (int di = 0; di < tfLength; di++)
					{
						// When parts share a bone, the bind pose from the later part overwrites
						// the earlier one.
						bindposes[cctogr[di]] = cmBinds[di];
					}

					// Now determine if this being that holds the atlas mesh, eh?

					var cp = smrs[i].GetComponent<CharacterPart>();
					Vector2 sl = cp.AtlasSlots;
					Vector2 lt = cp.AtlasOffset;
					Vector2 oUV = new(1.0f / sl.x, 1.0f / sl.y);

					lt.x += oUV.x * (lt.x - 1.0f);
					lt.y += oUV.y * (sl.y - lt.y);

					var cm1 = smrs[i].sharedMesh;
					var cmvs = cm1.vertices;
					var cmns = cm1.normals;
					var cmUVs = cm1.uv;
					var cmbw = cm1.boneWeights;
					int actualCount = 0;
					int vertexCountLength = cmvs.Length;

					// The outer loop is over shells, so a part's kept vertices are written once
					// per shell in turn; the index offset computed when writing triangles depends
					// on this order.
					for (int m = 0; m < shellAmount; m++)
					{
						for (int k = 0; k < vertexCountLength; k++)
						{
							// We have a formal way of knowing that this vertex in the mesh
							// computes to our particular index, or negative for checking
							// if this model is empty. This is always true for default-bald.

							int totalVertex = startOffset + k;
							if (furExcludeMap[totalVertex])
							{
								if (m == 0)
								{
									// This once-only thing just allows me to increment the count of
									// the visible bits. Everything else is unnecessary. Don't repeat
									// yourself.
									vertexMap[i, k] = freshCounter;
									actualCount++;
								}

								vertices[freshCounter] = cmvs[k];
								normals[freshCounter] = cmns[k];
								var bw = cmbw[k];
								bw.boneIndex0 = cctogr[bw.boneIndex0];
								bw.boneIndex1 = cctogr[bw.boneIndex1];
								bw.boneIndex2 = cctogr[bw.boneIndex2];
								bw.boneIndex3 = cctogr[bw.boneIndex3];
								boneweights[freshCounter] = bw;
								uvs[freshCounter].x = cmUVs[k].x * oUV.x + lt.x;
								uvs[freshCounter].y = cmUVs[k].y * oUV.y + lt.y;
								// With 10 shells the shells get 0.1, 0.2 up to 1.0, the outermost
								// shell getting 1.
								float val = ((float)m + 1.0f) * (1.0f / (float)(shellAmount));
								colors[freshCounter] = new Color(val, val, val, val);
								freshCounter++;
							}
							else
							{
								// -1 marks a vertex without fur; any triangle that uses one is
								// dropped below.
								vertexMap[i, k] = -1;
							}
						}
					}

					startOffset += vertexCountLength;
					partsVxLength[i] = actualCount * shellAmount;
				}

				// Define the indice counts for the mesh.
				int tva = 0;
				partsTriMap = new int[lp];
				// This counting pass must skip exactly the triangles the writing pass skips, or
				// the triangles array would be the wrong size.
				for (int i = 0; i < lp; i++)
				{
					// Get all the triangles and iterate thru them.
					int l = smrs[i].sharedMesh.triangles.Length / 3;
					int[] ct = smrs[i].sharedMesh.triangles;
					// partsTriMap[i] is where part i's triangles begin in the triangles array;
					// FurRewriteTriangles uses it to copy or skip whole parts.
					partsTriMap[i] = tva;
					if (partsVxLength[i] > 0)
					{
						for (int k = 0; k < l; k++)
						{
							// Set our check flag if the vertices exist in our fur's valid
							// vertices.
							int a = vertexMap[i, ct[k * 3 + 0]];
							int b = vertexMap[i, ct[k * 3 + 1]];
							int c = vertexMap[i, ct[k * 3 + 2]];

							// Check indices make sense!
							if (a >= 0 && b >= 0 && c >= 0)
							{
								for (int j = 0; j < shellAmount; j++)
								{
									tva += 3;
								}
							}
						}
					}
				}
				// Finally write it mallocd.
				triangles = new int[tva];

				// Write indices
				tva = 0;
				for (int i = 0; i < lp; i++)
				{
					// Get all the triangles and iterate thru them.
					int l = smrs[i].sharedMesh.triangles.Length / 3;
					int[] ct = smrs[i].sharedMesh.triangles;
					if (partsVxLength[i] > 0)
					{
						for (int k = 0; k < l; k++)
						{
							// Set our check flag if the vertices exist in our fur's valid
							// vertices.
							int a = vertexMap[i, ct[k * 3 + 0]];
							int b = vertexMap[i, ct[k * 3 + 1]];
							int c = vertexMap[i, ct[k * 3 + 2]];

							// Repeat for the shell amounts.
							if (a >= 0 && b >= 0 && c >= 0)
							{
								for (int j = 0; j < shellAmount; j++)
								{
									// Setup the base for all shells.
									int jrel = j > 0 ? (partsVxLength[i] / shellAmount) * j : 0;
									triangles[tva + 0] = a + jrel;
									triangles[tva + 1] = b + jrel;
									triangles[tva + 2] = c + jrel;
									tva += 3;
								}
							}
						}
					}
				}

				// Prepare the mesh.
				furMesh = new Mesh();
				furMesh.name = "__mesh";
				// Marked dynamic because its triangles are rewritten whenever parts are toggled.
				furMesh.MarkDynamic();

				furMesh.vertices = vertices;
				furMesh.normals = normals;
				furMesh.colors = colors;
				furMesh.uv = uvs;

				// Skinnery
				furMesh.bindposes = bindposes;
				furMesh.boneWeights = boneweights;

				// No triangles are assigned here; the mesh shows nothing until FurRewriteTriangles
				// runs.
				smr.sharedMesh = furMesh;
			}
		}
		#endregion
	}
}
#pragma warning restore 162
