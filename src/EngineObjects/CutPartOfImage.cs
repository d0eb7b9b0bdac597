/*
 * Renders textured quads into off-screen render textures with immediate-mode GL, and records every
 * texture it creates in a static list so they can all be released together. MakePuzzleImage turns
 * a pixel rectangle of a source image into four UV corners on an object's mesh, draws through a
 * temporary material built from the named shader (given the object's current main texture and the
 * source image) into a new render texture, then puts that texture back onto the object's original
 * material. CloneBackground draws a material into a new texture that can be scaled and rotated.
 * Each render sets RenderTexture.active and resets it to null afterwards, so no active target
 * survives these calls.
 */
using UnityEngine;

namespace EngineObjects
{
    public class CutPartOfImage
    {
        /// <summary>
        /// Every texture made by MakeRenderTex is added here and stays until ReleaseRenderTextures
        /// runs, so the list grows with each render call.
        /// </summary>
        static System.Collections.Generic.List<RenderTexture> CreatedImages = new System.Collections.Generic.List<RenderTexture>();

        /// <summary>
        /// Neither assigned nor read by any method of this class.
        /// </summary>
        public static RenderTexture Background;

        /// <summary>
        /// Creates an ARGB32 texture with no depth buffer and registers it; the caller uses the
        /// texture, but ReleaseRenderTextures is what frees it.
        /// </summary>
        public static RenderTexture MakeRenderTex(int w, int h)
        {
            RenderTexture rt = new RenderTexture(w, h, 0, RenderTextureFormat.ARGB32);
            // Allows sizes taken from object bounds or scaling, such as 300x200, to be used as
            // given.
            rt.isPowerOfTwo = false;
            rt.Create();
            CreatedImages.Add(rt);
            return rt;
        }

        /// <summary>
        /// Frees the GPU data of every tracked texture and empties the list, so textures returned
        /// earlier must no longer be needed when this runs.
        /// </summary>
        public static void ReleaseRenderTextures()
        {
            for (int i = CreatedImages.Count - 1; i >= 0; --i)
            {
                RenderTexture rt = CreatedImages[i];
                if (rt != null)
                {
                    rt.Release();
                    rt = null;
                }
            }
            CreatedImages.Clear();
        }

        /// <summary>
        /// Makes a texture of the scaled size and draws one quad covering it. For example, width
        /// 200, height 150 and scale 0.5 give a 100x75 texture; the casts truncate, so fractional
        /// sizes round down.
        /// </summary>
        public static RenderTexture CloneBackground(int width, int height, Material material, int rotation = 0, float scale = 1f)
        {
            int widthWScale = (int)(width * scale);
            int heightWScale = (int)(height * scale);
            RenderTexture BackgroundImage = MakeRenderTex(widthWScale, heightWScale);

            RenderTexture.active = BackgroundImage;

            // Starts from fully transparent pixels so any area the quad does not cover stays
            // empty.
            GL.Clear(true, true, Color.clear);
            RenderGLStuff(widthWScale, heightWScale, material, rotation);

            RenderTexture.active = null;
            return BackgroundImage;
        }

        /// <summary>
        /// Expects gObj to have a Renderer whose shared material has a main texture and a
        /// MeshFilter whose shared mesh has four vertices. Area is in pixels of OrigImage.
        /// </summary>
        public static void MakePuzzleImage(Texture OrigImage, Rect Area, GameObject gObj, float alpha = 1, float rotation = 0, string ShaderName = "Custom/PuzzleShader")
        {
            // Kept so the object can be switched back to it after rendering with the temporary
            // shader material.
            Material background_mat = gObj.GetComponent<Renderer>().sharedMaterial;

            Material material = new Material(Shader.Find(ShaderName));

            material.SetTexture("_MainTex", gObj.GetComponent<Renderer>().sharedMaterial.mainTexture);
            material.SetTexture("_FillTex", OrigImage);
            material.SetFloat("_alpha", alpha);
            gObj.GetComponent<Renderer>().material = material;

            float widthT = OrigImage.width;
            float heightT = OrigImage.height;

            // The world-space size of the renderer bounds, truncated, becomes the pixel size of
            // the output; an object 256.7 units wide gives a 256-pixel-wide texture.
            int width = (int)gObj.GetComponent<Renderer>().bounds.size.x;
            int height = (int)gObj.GetComponent<Renderer>().bounds.size.y;


            MeshFilter filter = gObj.GetComponent<MeshFilter>();
            Mesh mesh = filter.sharedMesh;
            int uvlength = 4;

            Vector2[] uv = new Vector2[uvlength];
            // Converts the pixel rectangle to 0..1 texture space. Area (64, 32, 128, 128) on a
            // 512x256 image gives pos (0.125, 0.125) and fill (0.25, 0.5).
            Vector2 pos = new Vector2(Area.x / widthT, Area.y / heightT);
            Vector2 fill = new Vector2(Area.width / widthT, Area.height / heightT);
            // Only the size is made positive; the position is kept as computed.
            Rect rect = new Rect(pos.x, pos.y, Mathf.Abs(fill.x), Mathf.Abs(fill.y));


            // Corners in the order top-left, top-right, bottom-right, bottom-left of the UV
            // rectangle, matching the order in which RenderGLStuff_puzzle emits its vertices.
            uv[0] = new Vector2(rect.x, rect.y + rect.height);
            uv[1] = new Vector2(rect.x + rect.width, rect.y + rect.height);
            uv[2] = new Vector2(rect.x + rect.width, rect.y);
            uv[3] = new Vector2(rect.x, rect.y);

            // The angle is truncated to int. Only 90, 270/-90 and 180/-180 change the mapping; any
            // other value, such as 45, leaves the corners unrotated. For 90 each vertex takes the
            // UV of the corner before it, so vertex 0 receives the old uv[3].
            switch ((int)rotation)
            {
                case 90:
                    {
                        Vector2 tmp = uv[3];
                        uv[3] = uv[2];
                        uv[2] = uv[1];
                        uv[1] = uv[0];
                        uv[0] = tmp;
                        break;
                    }
                case 270:
                case -90:
                    {
                        Vector2 tmp = uv[0];
                        uv[0] = uv[1];
                        uv[1] = uv[2];
                        uv[2] = uv[3];
                        uv[3] = tmp;
                        break;
                    }
                case 180:
                case -180:
                    {
                        Vector2 tmp = uv[2];
                        uv[2] = uv[0];
                        uv[0] = tmp;
                        tmp = uv[3];
                        uv[3] = uv[1];
                        uv[1] = tmp;
                        break;
                    }
            }

            // Written to the second UV channel of the shared mesh, so every object using this mesh
            // sees the change; the four entries must match the mesh's vertex count.
            mesh.uv2 = uv;
            RenderTexture BackgroundImage = MakeRenderTex(width, height);
            RenderTexture.active = BackgroundImage;

            // Only the colour buffer is cleared, since the texture was made without depth.
            GL.Clear(false, true, Color.clear);
            RenderGLStuff_puzzle(width, height, material, uv, rotation);

            // The original material now shows the rendered texture; because it is the shared
            // material, every renderer using it shows the new image too.
            gObj.GetComponent<Renderer>().sharedMaterial = background_mat;
            gObj.GetComponent<Renderer>().sharedMaterial.mainTexture = BackgroundImage;

            RenderTexture.active = null;
        }

        /// <summary>
        /// Draws one quad with the material's first pass. Rotations 90 and 270/-90 swap the
        /// extents, so the quad spans height pixels across and width pixels down, with texture
        /// corners shifted by one vertex relative to the default. The 180 branch emits exactly the
        /// same vertices as the default.
        /// </summary>
        static void RenderGLStuff(int width, int height, Material material, int rotation = 0)
        {
            GL.PushMatrix();
            float mult_alpha = 1;
            material.SetFloat("_Alpha", mult_alpha);
            material.SetPass(0);
            // Top is 0 and bottom is height, so y grows downward and vertex (0, 0) is the top-left
            // pixel.
            GL.LoadPixelMatrix(0, width, height, 0);

            float new_width = width;
            float new_height = height;

            GL.Begin(GL.QUADS);
            switch (rotation)
            {
                case 90:
                    {
                        new_width = height;
                        new_height = width;
                        GL.TexCoord2(0, 1);
                        GL.Vertex3(0, new_height, 0.1f);
                        GL.TexCoord2(1, 1);
                        GL.Vertex3(0, 0, 0.1f);
                        GL.TexCoord2(1, 0);
                        GL.Vertex3(new_width, 0, 0.1f);
                        GL.TexCoord2(0, 0);
                        GL.Vertex3(new_width, new_height, 0.1f);
                        break;
                    }
                case 270:
                case -90:
                    {
                        new_width = height;
                        new_height = width;
                        GL.TexCoord2(0, 1);
                        GL.Vertex3(new_width, 0, 0.1f);
                        GL.TexCoord2(1, 1);
                        GL.Vertex3(new_width, new_height, 0.1f);
                        GL.TexCoord2(1, 0);
                        GL.Vertex3(0, new_height, 0.1f);
                        GL.TexCoord2(0, 0);
                        GL.Vertex3(0, 0, 0.1f);
                        break;
                    }
                case 180:
                case -180:
                    {
                        GL.TexCoord2(0, 1);
                        GL.Vertex3(0, 0, 0.1f);
                        GL.TexCoord2(1, 1);
                        GL.Vertex3(new_width, 0, 0.1f);
                        GL.TexCoord2(1, 0);
                        GL.Vertex3(new_width, new_height, 0.1f);
                        GL.TexCoord2(0, 0);
                        GL.Vertex3(0, new_height, 0.1f);
                        break;
                    }
                default:
                    {
                        GL.TexCoord2(0, 1);
                        GL.Vertex3(0, 0, 0.1f);
                        GL.TexCoord2(1, 1);
                        GL.Vertex3(new_width, 0, 0.1f);
                        GL.TexCoord2(1, 0);
                        GL.Vertex3(new_width, new_height, 0.1f);
                        GL.TexCoord2(0, 0);
                        GL.Vertex3(0, new_height, 0.1f);
                        break;
                    }
            }

            GL.End();
            GL.PopMatrix();
        }
        /// <summary>
        /// Draws one quad over the whole target with two coordinate sets per vertex: unit 0 gets
        /// the plain full-quad coordinates and unit 1 gets the four uv1 corners. uv1 needs at least
        /// four entries, in the corner order built by MakePuzzleImage.
        /// </summary>
        public static void RenderGLStuff_puzzle(int width, int height, Material material, Vector2[] uv1, float rotation = 0)
        {
            GL.PushMatrix();
            float mult_alpha = 1;
            material.SetFloat("_Alpha", mult_alpha);
            material.SetPass(0);
            GL.LoadPixelMatrix(0, width, height, 0);

            float new_width = width;
            float new_height = height;

            GL.Begin(GL.QUADS);
            GL.MultiTexCoord2(0, 0, 1);
            GL.MultiTexCoord2(1, uv1[0].x, uv1[0].y);
            GL.Vertex3(0, 0, 0.1f);
            GL.MultiTexCoord2(0, 1, 1);
            GL.MultiTexCoord2(1, uv1[1].x, uv1[1].y);
            GL.Vertex3(new_width, 0, 0.1f);
            GL.MultiTexCoord2(0, 1, 0);
            GL.MultiTexCoord2(1, uv1[2].x, uv1[2].y);
            GL.Vertex3(new_width, new_height, 0.1f);
            GL.MultiTexCoord2(0, 0, 0);
            GL.MultiTexCoord2(1, uv1[3].x, uv1[3].y);
            GL.Vertex3(0, new_height, 0.1f);

            GL.End();
            GL.PopMatrix();
        }

        /// <summary>
        /// Moves Child so the minimum corner of its renderer bounds lands on the minimum corner of
        /// Parent's bounds. With parent min (0, 0, 0) and child size (2, 4, 0) the new bounds
        /// centre is (1, 2, 0), and the child's position is set to that centre, so the corners line
        /// up only when the child's pivot is at its bounds centre.
        /// </summary>
        public static void MatchCorners(GameObject Parent, GameObject Child, float Left, float Bottom)
        {
            Bounds PCbounds = Child.GetComponent<Renderer>().bounds;

            PCbounds.min = Parent.GetComponent<Renderer>().bounds.min;
            PCbounds.max = Parent.GetComponent<Renderer>().bounds.min + Child.GetComponent<Renderer>().bounds.size;

            Child.transform.position = PCbounds.center;
        }
    }
}
