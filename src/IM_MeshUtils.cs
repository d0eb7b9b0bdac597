/*
 * CPU-side mesh helpers: computing skinned vertex positions, measuring vertex bounds, building
 * flat four-vertex quads and sprite objects from a rectangle, and copying mesh data. The rectangle
 * helpers project a Bounds onto the XY plane, or onto XZ when horizontal, and scale a
 * texture-pixel region into that rectangle.
 */
using UnityEngine;

public static class IM_MeshUtils
{
  /// <summary>
  /// Blends each vertex over up to four bones: the bind pose moves it into bone space, the bone's
  /// current transform moves it to world space, and the results are summed by weight. Weights with
  /// magnitude at or below 1e-5 are skipped. The result is in world space, and skin.bones must be
  /// in the same order as the mesh bind poses.
  /// </summary>
  public static Vector3[] SkinnedVertices(SkinnedMeshRenderer skin, Mesh mesh)
  {
    var verts = mesh.vertices;
    var bindposes = mesh.bindposes;
    var weights = mesh.boneWeights;
    var xforms = skin.bones;
    var skin_verts = new Vector3[verts.Length];
    for(int i=0; i < verts.Length; i++) {
      Vector3 v_skin = Vector3.zero;
      var w = weights[i];
      if (Mathf.Abs(w.weight0) > 0.00001f) {
        var v_skin00 = bindposes[w.boneIndex0].MultiplyPoint3x4(verts[i]);
        v_skin += xforms[w.boneIndex0].TransformPoint(v_skin00) * w.weight0;
      }
      if (Mathf.Abs(w.weight1) > 0.00001f) {
        var v_skin11 = bindposes[w.boneIndex1].MultiplyPoint3x4(verts[i]);
        v_skin += xforms[w.boneIndex1].TransformPoint(v_skin11) * w.weight1;
      }
      if (Mathf.Abs(w.weight2) > 0.00001f) {
        var v_skin22 = bindposes[w.boneIndex2].MultiplyPoint3x4(verts[i]);
        v_skin += xforms[w.boneIndex2].TransformPoint(v_skin22) * w.weight2;
      }
      if (Mathf.Abs(w.weight3) > 0.00001f) {
        var v_skin33 = bindposes[w.boneIndex3].MultiplyPoint3x4(verts[i]);
        v_skin += xforms[w.boneIndex3].TransformPoint(v_skin33) * w.weight3;
      }
      skin_verts[i] = v_skin;
    }
    return skin_verts;
  }

  /// <summary>
  /// Bounds in mesh-local space, grown from the first vertex; an empty mesh gives a zero-size box
  /// at the origin.
  /// </summary>
  public static Bounds CalculateBounds(Mesh mesh)
  {
    var verts = mesh.vertices;
    if (verts.Length == 0) {
      return new Bounds(Vector3.zero, Vector3.zero);
    }
    var bounds = new Bounds(verts[0], Vector3.zero);
    for (int index = 1; index < verts.Length; ++index) {
      bounds.Encapsulate(verts[index]);
    }
    return bounds;
  }

  public static Rect SpriteRect(Bounds bounds, bool horizontal = false)
  {
    if (horizontal) {
      return new Rect(bounds.min.x, bounds.min.z, bounds.size.x, bounds.size.z);
    } else {
      return new Rect(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y);
    }
  }

  public static Rect SpriteSubregion(Bounds bounds, Rect tex_region, Vector2 tex_size, bool horizontal = false)
  {
    return SpriteSubregion(SpriteRect(bounds, horizontal), tex_region, tex_size);
  }
  /// <summary>
  /// Scales the pixel region by the sprite's size per pixel. Bounds (0, 0, 10, 10), region (64, 0,
  /// 64, 128) and texture size (256, 256) give (2.5, 0, 2.5, 5).
  /// </summary>
  public static Rect SpriteSubregion(Rect bounds, Rect tex_region, Vector2 tex_size)
  {
    return new Rect(bounds.x + bounds.width*(tex_region.x/tex_size.x), 
      bounds.y + bounds.height*(tex_region.y/tex_size.y),
      bounds.width*(tex_region.width/tex_size.x),
      bounds.height*(tex_region.height/tex_size.y));
  }

  public static GameObject Sprite(Bounds bounds, bool horizontal = false)
  {
    return Sprite(SpriteRect(bounds, horizontal), horizontal);
  }

  public static GameObject Sprite(Rect rect, bool horizontal = false)
  {
    // The object gets a renderer and a mesh but no material.
    var go = new GameObject("sprite", typeof(MeshRenderer));
    var filter = go.AddComponent<MeshFilter>();
    filter.sharedMesh = SpriteMesh(rect, horizontal);
    return go;
  }

  public static Mesh SpriteMesh(Bounds bounds, bool horizontal = false)
  {
    return SpriteMesh(SpriteRect(bounds, horizontal), horizontal);
  }

  /// <summary>
  /// Vertices go bottom-left, top-left, top-right, bottom-right, each paired with the UV of the
  /// same corner, and two triangles share vertices 0 and 2. Normals are not computed here, unlike
  /// in CreateRectMesh.
  /// </summary>
  public static Mesh SpriteMesh(Rect rect, bool horizontal = false,bool bMakeCentral = false)
  {
    var mesh = new Mesh();
    if (horizontal) {
            var vertices = new Vector3[] {
              new Vector3(rect.xMin, 0, rect.yMin),
              new Vector3(rect.xMin, 0, rect.yMax),
              new Vector3(rect.xMax, 0, rect.yMax),
              new Vector3(rect.xMax, 0, rect.yMin)
            };
            mesh.vertices = vertices;
      
    } else {
                var vertices = new Vector3[] {
                    new Vector3(rect.xMin, rect.yMin, 0),
                    new Vector3(rect.xMin, rect.yMax, 0),
                    new Vector3(rect.xMax, rect.yMax, 0),
                    new Vector3(rect.xMax, rect.yMin, 0)
                };
               
                mesh.vertices = vertices;
    }
    mesh.uv = new Vector2[] {
      new Vector2(0, 0),
      new Vector2(0, 1),
      new Vector2(1, 1),
      new Vector2(1, 0)
    };
    mesh.triangles = new int[] {
      0, 1, 2,
      0, 2, 3
    };
    return mesh;
  }
    /// <summary>
    /// Builds a quad centred on the origin at z 0.1. Size 4x2 with scale 0.5 spans x from -1 to 1
    /// and y from -0.5 to 0.5. Vertices run top-left, top-right, bottom-right, bottom-left.
    /// </summary>
    public static Mesh CreateRectMesh(float _size_x, float _size_y, float MeshScale =1)
    {
        float xMin = -0.5f * _size_x * MeshScale;
        float yMin = -0.5f * _size_y * MeshScale;
        float xMax = 0.5f * _size_x * MeshScale;
        float yMax = 0.5f * _size_y* MeshScale;

        Mesh mesh = new Mesh();
        Vector3[] vertices  = new Vector3[]
        {
                new Vector3(xMin, yMax, 0.1f),
                new Vector3(xMax, yMax,0.1f),
                new Vector3(xMax, yMin, 0.1f),
                 new Vector3(xMin, yMin, 0.1f)
        };
        Vector2[] uv = new Vector2[]
        {
          new Vector2(0, 1),
          new Vector2(1, 1),
          new Vector2(1, 0),
          new Vector2(0, 0)
        };
        int[] triangles = new int[]
        {
          0, 1,2,
          0, 2, 3
        };

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        return mesh;
    }
  public static Mesh CopyMesh(Mesh src)
  {
    var mesh = new Mesh();
    CopyMesh(src, mesh);
    return mesh;
  }

  /// <summary>
  /// Overwrites mesh with the data of src. Clearing first removes the old triangles, so the new
  /// vertex array is not checked against indices from the previous data; the triangles are then set
  /// only after the vertices they refer to.
  /// </summary>
  public static void CopyMesh(Mesh src, Mesh mesh)
  {
    mesh.Clear();
    mesh.vertices = src.vertices;
    mesh.bounds = src.bounds;
    mesh.normals = src.normals;
    mesh.tangents = src.tangents;
    mesh.boneWeights = src.boneWeights;
    mesh.bindposes = src.bindposes;
    mesh.colors32 = src.colors32;
    mesh.uv = src.uv;
    mesh.uv2 = src.uv2;
    mesh.uv3 = src.uv3;
    mesh.uv4 = src.uv4;
    mesh.triangles = src.triangles;
    mesh.subMeshCount = src.subMeshCount;
    // Reapplies each submesh's indices with its own topology, which the single triangles array
    // above does not carry.
    for (int i = 0; i < src.subMeshCount; ++i) {
      mesh.SetIndices(src.GetIndices(i), src.GetTopology(i), i);
    }
  }
}
