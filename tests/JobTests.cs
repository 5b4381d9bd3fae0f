/*
 * Tests for the WaterWays island, impact, cloud, boat and GUI scripts. Each test rebuilds the
 * scene and drives it with text commands such as "wait", "mouse", "click", "key", "scroll",
 * "axis", "call" and "select". Each command returns the text logged for its frame, and the tests
 * check that text for dispatches, blits and GUI calls. Some tests also read component state
 * directly.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using WaterWays;
using Xunit;

// One class: the engine stand-in plays one scene, so the tests run one at a time.
public class JobTests
{
    /// <summary>
    /// Rebuilds the scene, then runs the commands in order and returns only the last command's
    /// output. Earlier frames are discarded, so checks on them need a separate Example.Command
    /// call.
    /// </summary>
    static string Play(params string[] commands)
    {
        Example.BuildScene();
        string printed = null;
        foreach (string command in commands) printed = Example.Command(command);
        return printed;
    }

    /// <summary>
    /// Pulls one "name=value" field out of a frame log. The value is either a parenthesised tuple
    /// up to the first ')' or plain text up to the next comma or newline. For
    /// "calculateDimensions=(0, 0, 1920, 1080), IslandMask=..." it returns "(0, 0, 1920, 1080)".
    /// The name is used as regex syntax, so any parentheses in it must be escaped.
    /// </summary>
    static string Value(string frame, string name) => Regex.Match(frame, name + @"=(\(.*?\)|[^,\n]*)").Groups[1].Value;

    [Fact]
    public void IslandIsGeneratedAndItsShoreBakedAtStart()
    {
        string frame = Play("wait 1");
        Assert.DoesNotContain("Exception", frame);
        // The group counts (240, 135, 1) equal the 1920x1080 screen divided by 8 in each
        // direction.
        Assert.Contains("Dispatch Island kernel 0 Generate (240, 135, 1): ", frame);
        Assert.Matches(@"Dispatch Island kernel 1 CleanMask .*seed2=\d+, IslandMask=Island Mask\n", frame);
        // At start the shore is baked over the full screen rectangle.
        Assert.Contains("calculateDimensions=(0, 0, 1920, 1080), IslandMask=Island Mask, IslandShoreMask=Island Foam Mask", frame);
    }

    [Fact]
    public void KeyRMakesANewIslandAndRebakesTheWholeShore()
    {
        string before = Play("wait 1", "mouse 960 540", "click 1");
        string frame = Example.Command("key R");
        // A new island gets a new seed, so seed1 must change between the two frames.
        Assert.NotEqual(Value(before, "seed1"), Value(frame, "seed1"));
        Assert.Contains("Dispatch Island kernel 0 Generate", frame);
        Assert.Contains("Dispatch Island kernel 1 CleanMask", frame);
        // After a regenerate, the bake rectangle goes back to the whole screen rather than the
        // last impact area.
        Assert.Equal("(0, 0, 1920, 1080)", Value(frame, "calculateDimensions"));
    }

    [Fact]
    public void IslandPictureAddsFoamShadowsAndCloudsWhenToggled()
    {
        string plain = Play("wait 1");
        Assert.Contains("Blit Island Color Map -> Island Output\n", plain);
        Assert.Contains("Blit temp -> Island Shadow Mask with WaterWays/ShadowExtractor", plain);
        Assert.Contains("Blit temp -> Island Shadow Stage with Waterways/ShadowStage _ShadowMask=Island Shadow Mask", plain);
        // LeftShift adds the foam pass, which reads the baked shore mask.
        Assert.Contains("-> Island Output with WaterWays/IslandFoam _MainTex=Island Color Map, _ShoreMapTex=Island Foam Mask", Example.Command("key LeftShift"));
        string shadows = Example.Command("key Space");
        Assert.Contains("Blit Island Output -> temp with WaterWays/IslandShadowCaster _MainTex=Island Color Map, _HeightMapTex=Island Mask", shadows);
        string clouds = Example.Command("key LeftControl");
        Assert.Contains("Blit temp2 -> Island Output with WaterWays/CloudsShader", clouds);
        // The sun position fed to the shader is not constant from frame to frame.
        Assert.NotEqual(Value(shadows, "_SunPos"), Value(clouds, "_SunPos"));
        Assert.Same(Island.Instance.IslandOutput, Island.Instance.IslandImage.texture);
    }

    [Fact]
    public void RightClickDestroysTheIslandAtTheMouseAndRebakesAroundIt()
    {
        string frame = Play("mouse 960 540", "click 1");
        ImpactPoint point = Assert.Single(ImpactPoints.instance.impactPoints);
        // A right click adds one point at the mouse with the default radius of 50.
        Assert.Equal((960f, 540f, 50f), (point.position.x, point.position.y, point.radius));
        Assert.Contains("Dispatch ImpactPoints kernel 0 Impact (240, 135, 1): numPoints=1, IslandMask=Island Mask, refIslandMask=unnamed 1920x1080, IslandColorMap=Island Color Map, impactPoints=ComputeBuffer[1]", frame);
        // The bake rectangle is the impact circle widened by a 40-pixel margin on each side:
        // (960-50-40, 540-50-40, 960+50+40, 540+50+40) = (870, 450, 1050, 630).
        Assert.Equal("(870, 450, 1050, 630)", Value(frame, "calculateDimensions"));
    }

    [Fact]
    public void MiddleClickScattersImpactsAndFoamIsRebakedInsideTheirBoundsWidenedByTwiceShoreDist()
    {
        string frame = Play("mouse 960 540", "click 2");
        var points = ImpactPoints.instance.impactPoints;
        Assert.InRange(points.Count, 4, 9);
        Assert.All(points, p => Assert.InRange((p.position - new Vector3(960, 540, 0)).magnitude, 0, 100));
        Assert.All(points, p => Assert.InRange(p.radius, 25, 75));
        float margin = Island.Instance.shoreDist * 2;
        // The expected rectangle covers every circle's box plus the margin. It is compared as
        // text, so the logged form must match Vector4.ToString.
        Vector4 bounds = new Vector4(points.Min(p => p.position.x - p.radius - margin), points.Min(p => p.position.y - p.radius - margin),
            points.Max(p => p.position.x + p.radius + margin), points.Max(p => p.position.y + p.radius + margin));
        Assert.Equal(bounds.ToString(), Value(frame, "calculateDimensions"));
    }

    [Fact]
    public void WheelSetsTheImpactRadiusWithin10And100AndTheMouseIsHeldOnTheScreen()
    {
        Play("scroll 5");
        // Starting from the default of 50, five wheel notches give 60.
        Assert.Equal(60, ImpactPoints.instance.impactRadius);
        Example.Command("scroll 100");
        Assert.Equal(100, ImpactPoints.instance.impactRadius);
        Example.Command("scroll -100");
        Assert.Equal(10, ImpactPoints.instance.impactRadius);
        Example.Command("mouse 5000 -20");
        Example.Command("click 1");
        // An off-screen mouse is clamped to the screen edges: x 5000 becomes 1920 and y -20
        // becomes 0.
        Assert.Equal(new Vector3(1920, 0, 0).ToString(), ImpactPoints.instance.impactPoints[0].position.ToString());
    }

    [Fact]
    public void PanelButtonsSetTheFrameRateAndUAndIHideThePanelAndHelp()
    {
        // Mouse y is counted from the bottom, so 1020 maps to GUI y 60. That point lies inside the
        // button spanning y 35 to 85.
        Assert.Contains("GUI.Label (0, 0, 100, 20) Target FPS :Unlimited", Play("mouse 50 1020"));
        Assert.Contains("GUI.Button (0, 35, 100, 50) 30 pressed", Example.Command("click 0"));
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Contains("Target FPS :30", Example.Command("mouse 500 1020"));
        Example.Command("click 0");
        // -1 is the frame-rate setting the label shows as Unlimited.
        Assert.Equal(-1, Application.targetFrameRate);
        Assert.Contains("Right Click to destroy at mouse position.", Example.Command("key U"));
        Assert.DoesNotContain("GUI.", Example.Command("key I"));
    }

    [Fact]
    public void SaveRenderTextureWritesAPngUnderOutput()
    {
        string path = Path.Combine(Application.dataPath, "Output", "Island Output.png");
        // The file is deleted first so that reading it back proves this call wrote it.
        File.Delete(path);
        Play("call Island.SaveRenderTexture IslandOutput");
        byte[] png = File.ReadAllBytes(path);
        Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
        // PNG stores width and height big-endian at bytes 16–23. The test reads the low two bytes
        // of each.
        Assert.Equal((1920, 1080), (png[18] << 8 | png[19], png[22] << 8 | png[23]));
    }

    [Fact]
    public void CloudLayerIsDrawnFedByItsSettersAndHiddenWithLeftCtrl()
    {
        string frame = Play("call CloudsTextureScript.SetCloudDispersionRadius 0.3");
        RawImage image = GameObject.Find("Clouds Image").GetComponent<RawImage>();
        Assert.Contains("cloudsDispersionRadius=0.3, cloudsDispersionThreshold=0, CloudMap=unnamed 1920x1080", frame);
        // The threshold setter's value shows up in the same frame's dispatch.
        Assert.Equal("0.1", Value(Example.Command("call CloudsTextureScript.SetCloudDispersionThreshold 0.1"), "cloudsDispersionThreshold"));
        Assert.Contains("-> screen after CloudsTextureScript with WaterWays/CloudsRadius Radius=0.5, ScreenWidth=1920, ScreenHeight=1080", frame);
        Assert.Same(Object.FindObjectOfType<CloudsTextureScript>().CloudsTexture, image.texture);
        // LeftControl both stops the cloud dispatch and deactivates the image.
        Assert.DoesNotContain("Dispatch Clouds", Example.Command("key LeftControl"));
        Assert.False(image.gameObject.activeSelf);
    }

    [Fact]
    public void BoatIsDrivenByTheInputManagerAxesAndDrawsItsGizmosWhenSelected()
    {
        Play("axis JoystickR2 1");
        Rigidbody rb = GameObject.Find("Boat").GetComponent<Rigidbody>();
        Assert.True(rb.velocity.z > 0);
        Assert.Contains("Debug.Log Nitrousss!!!", Example.Command("axis Joystick Button 3 1"));
        // A sideways speed of 1 is forced so the damping from button 2 can be measured.
        rb.velocity = new Vector3(1, 0, rb.velocity.z);
        Assert.Contains("Debug.Log Button 2", Example.Command("axis Joystick Button 2 1"));
        Assert.InRange(rb.velocity.x, 0, 0.99f);
        // The camera looks straight down; the angle is compared to three decimal places.
        Assert.Equal(90, GameObject.Find("Main Camera").transform.rotation.eulerAngles.x, 3);
        // Axis names not defined in the input setup are rejected.
        Assert.StartsWith("unknown command or wrong argument", Example.Command("axis Throttle 1"));
        Assert.Contains("Gizmos.DrawLine", Example.Command("select Boat"));
    }

    [Fact]
    public void BoatWakeIsComputedFromTimeAndBlittedToTheScreen()
    {
        string frame = Play("wait 2");
        // The expected vector is time scaled as (t/20, t, 2t, 3t). The parentheses in the field
        // name are escaped because Value treats it as a pattern.
        Assert.Equal(new Vector4(Time.time / 20, Time.time, Time.time * 2, Time.time * 3).ToString(), Value(frame, "Wake \\(240, 135, 1\\): _Time"));
        Assert.Contains("Blit unnamed 1920x1080 -> screen after BoatWake\n", frame);
    }

    [Fact]
    public void ShapeGradientIsDrawnWithItsAxesAndDistance()
    {
        Play("wait 1");
        // Changing a field takes effect on the next frame's blit.
        Object.FindObjectOfType<TestShapeGradient>().a = 0.5f;
        Assert.Contains("with WaterWays/TestShapeGradient a=0.5, b=0, fadeDist=0", Example.Command("wait 1"));
    }
}
