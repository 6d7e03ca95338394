/*
 * Dumps a video's frames to JPG files. Awake finds a child VideoPlayer and points it at
 * StreamingAssets/medias/<video>.mp4. It subscribes to the frame-ready and prepared events. Each
 * ready frame after frame 0 is copied into a readable Texture2D, encoded as JPG at quality, and
 * written to a folder named after video in the current working directory. Once the player is
 * prepared, Update shows its texture in a child RawImage as a preview.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class SpriteAnimCreater : MonoBehaviour
{
    private VideoPlayer videoPlayer;
    private RawImage rawImage;
    public string video="";
    public int quality=75;
    int status = -1;

    // Use this for initialization
    void Awake()
    {
        videoPlayer = GetComponentInChildren<UnityEngine.Video.VideoPlayer>();
        videoPlayer.frameReady += frameReady;
        videoPlayer.prepareCompleted += prepareCompleted;

        videoPlayer.url = Application.streamingAssetsPath+ "/medias/"+video+".mp4";
        
        // frameReady only fires while this is true.
        videoPlayer.sendFrameReadyEvents = true;

        rawImage = GetComponentInChildren<RawImage>();
    }

    public void frameReady(UnityEngine.Video.VideoPlayer source, long frameIdx)
    {
        // Frame 0 is skipped, so numbering of saved files starts at 001.
        if (frameIdx > 0)
        {
            var tex = TextureToTexture2D(source.texture);
            // PadLeft(3) turns frame 7 into "007"; frame 1234 stays "1234", so names sort in order
            // only up to 999.
            SaveTexture2DToFile(tex, frameIdx.ToString().PadLeft(3, '0'));
            // Each copy is destroyed right after saving, so a new texture per frame does not pile
            // up in memory.
            Destroy(tex);
        }
    }

    public void prepareCompleted(UnityEngine.Video.VideoPlayer source)
    {
        status = 1;
    }

    void Update()
    {
        if(status > 0)
        {
            rawImage.texture = videoPlayer.texture;
        }
    }

    private Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);

        // The active render texture is saved here and restored below, so the copy does not affect
        // other rendering.
        RenderTexture currentRT = RenderTexture.active;
        // The video texture is blitted into a temporary render texture because ReadPixels reads
        // from the active render texture, not from an arbitrary Texture.
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);

        Graphics.Blit(texture, renderTexture);

        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();

        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);

        return texture2D;
    }

    private void SaveTexture2DToFile(Texture2D tex2d, string fileName)
    {
        string folder = System.Environment.CurrentDirectory + "\\" + video;
        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        // EncodeToJPG expects quality from 1 to 100.
        byte[] jpgData = tex2d.EncodeToJPG(quality); //PNG格式 colorCount * 4 一张1024需要4M的大小，所以转化为JPG进行储存

        FileStream fs = File.Open(folder + "/" + fileName + ".jpg", FileMode.Create);
        BinaryWriter writer = new BinaryWriter(fs);
        writer.Write(jpgData);
        // Closing the writer also closes the FileStream underneath.
        writer.Close();
    }
}
