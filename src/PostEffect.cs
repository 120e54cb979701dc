/*
 * Post-process effect. Each frame, a hidden copy of the camera renders the scene with a
 * replacement shader into TempNormals, which the Sobel material reads as _BumpMap. The camera
 * image is then blitted through Sobel into TempBuffer and copied to the output.
 */
using UnityEngine;

public class PostEffect : MonoBehaviour {

    private Camera AttachedCamera;
    public Material Sobel;
    public Shader NormalDraw;
    private Camera TempCam;
    private RenderTexture TempNormals;
    private RenderTexture TempBuffer;
    private bool jump_frame = true;

	// Use this for initialization
	void Start () {
        AttachedCamera = GetComponent<Camera>();
        TempCam = new GameObject("TempCamera").AddComponent<Camera>();
        // The camera is disabled, so it renders only when RenderWithShader is called.
        TempCam.enabled = false;
        CreateBuffer();
	}

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        TempCam.CopyFrom(AttachedCamera);
        TempCam.cullingMask = LayerMask.NameToLayer("Everything");
        TempCam.useOcclusionCulling = true;
        TempCam.targetTexture = TempNormals;
        // Only objects whose shader has an "NGShader" tag are drawn, each using the NormalDraw
        // subshader that matches its tag value.
        TempCam.RenderWithShader(NormalDraw, "NGShader");

        Graphics.Blit(source, TempBuffer, Sobel);
        Graphics.Blit(TempBuffer, destination);
    }

    void CreateBuffer()
    {
        //Documenting Normal render
        if (TempNormals != null)
            TempNormals.Release();
        // Both buffers are sized to the camera's pixel size at the time they are created.
        TempNormals = new RenderTexture(AttachedCamera.pixelWidth, AttachedCamera.pixelHeight, 8, RenderTextureFormat.Default);
        TempNormals.Create();
        Sobel.SetTexture("_BumpMap", TempNormals);
        Sobel.SetFloat("_ToggleY", 1);

        //Buffer
        if(TempBuffer != null)
            TempBuffer.Release();

        TempBuffer = new RenderTexture(AttachedCamera.pixelWidth, AttachedCamera.pixelHeight, 0, RenderTextureFormat.Default);
        TempBuffer.Create();
    }
}
