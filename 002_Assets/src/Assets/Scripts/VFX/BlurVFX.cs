/*
 * Blurs the camera image as an image effect. Each frame the source is shrunk by 2^downsample, then
 * blurred blurIterations times by a vertical shader pass followed by a horizontal one, and finally
 * composited with the original in pass 3. Temporary render textures are swapped so that only one
 * is held between passes, and the last one is released after the final blit.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class BlurVFX : MonoBehaviour {
    public Material blurMaterial;	//模糊的材质mat
    [Range(0.0f, 2.0f)]
    public int downsample = 1;	//缩小系数
    [Range(0.0f, 10.0f)]
    public float blurSize = 3.0f;	//模糊大小
    [Range(1.0f, 4.0f)]
    public int blurIterations = 2;	//迭代次数
    /// <summary>
    /// With no material assigned the component disables itself, so OnRenderImage, which uses
    /// blurMaterial without a check, is never reached.
    /// </summary>
    void Start() {
        if (blurMaterial == null) {
            enabled = false;
        }
    }
    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        // Scale for the blur offset: with downsample 1 it is 1/2, so blurSize 3 sets _Parameter to
        // (1.5, -1.5).
        float widthMod = 1.0f / (1.0f * (1 << downsample));
        blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
        source.filterMode = FilterMode.Bilinear;
        // Each step of the right shift halves the size, so 1920x1080 at downsample 1 becomes
        // 960x540.
        int rtW = source.width >> downsample;
        int rtH = source.height >> downsample;
        //因为使用双Pass做模糊，所以需要先申请一个临时缓冲区
        RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
        rt.filterMode = FilterMode.Bilinear;
        //通过Pass0先降采样然后模糊化，存到拿个临时缓冲中
        Graphics.Blit(source, rt, blurMaterial, 0);
        for (int i = 0; i < blurIterations; i++) {
            // Each iteration widens the offset by its index: with a base offset of 1.5, iteration
            // 0 uses 1.5 and iteration 1 uses 2.5.
            float iterationOffs = (i * 1.0f);
            blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

            //垂直方向模糊
            RenderTexture rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt, rt2, blurMaterial, 1);
            // The previous texture is released right after it has been read, so the loop never
            // accumulates temporaries.
            RenderTexture.ReleaseTemporary(rt);
            rt = rt2;

            //水平方向模糊
            rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
            rt2.filterMode = FilterMode.Bilinear;
            Graphics.Blit(rt, rt2, blurMaterial, 2);
            RenderTexture.ReleaseTemporary(rt);
            rt = rt2;
        }
        //在此阶段完成模糊化
        blurMaterial.SetTexture("_OriginTex", source);
        //pass3完成最后的合成
        Graphics.Blit(rt, destination, blurMaterial, 3);
        //释放当前模糊后的纹理
        RenderTexture.ReleaseTemporary(rt);
    }
}
