/*
 * Drives a preview scene of up to four team models. Start resets each model's shirt and its pair
 * of goal posts to a white colour set and gives them a new empty texture. It then waits two
 * seconds and calls the page function InitPreview. After that, one-argument methods set a model's
 * crest texture, either from base64 image data or from a PNG downloaded from the uploads folder,
 * and set its hex shirt colour, which is copied onto that model's left and right goal posts.
 * models, goalPostsLeft and goalPostsRight are matched by index, and the numbered wrappers fix
 * that index at 0 to 3.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

/// <summary>The preview manager.</summary>
[Serializable]
public class PreviewManager : MonoBehaviour
{

/// <summary>The public static PreviewManager instance.</summary>
[NonSerialized]
public static PreviewManager instance;
/// <summary>The public Camera[] cameras.</summary>
public Camera[] cameras;
/// <summary>The public GameObject[] models.</summary>
public GameObject[] models;
/// <summary>The public GameObject[] goalPostsLeft.</summary>
public GameObject[] goalPostsLeft;
/// <summary>The public GameObject[] goalPostsRight.</summary>
public GameObject[] goalPostsRight;

public PreviewManager()
{
}

public virtual void Awake()
{
// The first PreviewManager to wake becomes the shared instance; a later one leaves it unchanged
// while the first still exists.
if (!instance)
    {
        instance = this;
    }
}

public virtual System.Collections.IEnumerator Start()
{
    CShirtColorSet colorSet = new CShirtColorSet();
    GameObject obj = null;
    int it = 0;
    foreach (GameObject model in models)
    {
        // it is incremented before use, so it-1 is the index of the current model; goalPostsLeft
        // and goalPostsRight need at least as many entries as models, and every model must carry a
        // Hero component.
        it++;
        obj = (model.GetComponent(typeof(Hero)) as Hero).heroModelObject;
        if (obj)
        {
            // White is turned into the low/high pair that _Color and _SpecColor take, and the
            // posts get the same pair as the shirt so they match.
            colorSet = GameManager.instance.ColorToCShirtColorSet(Color.white);
            // On the model, material slot 1 holds the crest texture and slot 0 the shirt colours;
            // on the posts, slot 0 takes both the texture and the colours.
            obj.GetComponent<UnityEngine.Renderer>().materials[1].mainTexture = new Texture();
            obj.GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_Color", colorSet.lowColor);
            obj.GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_SpecColor", colorSet.highColor);
            goalPostsLeft[(it-1)].GetComponent<UnityEngine.Renderer>().materials[0].mainTexture = new Texture();
            goalPostsLeft[(it-1)].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_Color", colorSet.lowColor);
            goalPostsLeft[(it-1)].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_SpecColor", colorSet.highColor);
            goalPostsRight[(it-1)].GetComponent<UnityEngine.Renderer>().materials[0].mainTexture = new Texture();
            goalPostsRight[(it-1)].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_Color", colorSet.lowColor);
            goalPostsRight[(it-1)].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_SpecColor", colorSet.highColor);
        }
    }
    // The reset above runs in the first frame, before this wait, so anything applied to these
    // materials before then is overwritten; only after two seconds is the page's InitPreview
    // called, with no arguments.
    yield return new WaitForSeconds(2);
    Application.ExternalCall("InitPreview", new object[0]);
}

/// <summary>Prepares the two povs.</summary>
public virtual void PrepareTwoPovs()
{
// Needs at least four cameras. Cameras 2 and 3 are switched off and the screen is split between 0
// and 1; viewport rects start at the bottom left, so camera 0 (y 0.5, height 0.5) fills the top
// half and camera 1 the bottom half.
cameras[2].enabled = false;
cameras[3].enabled = false;
cameras[0].rect = new Rect(0, 0.5f, 1, 0.5f);
cameras[1].rect = new Rect(0, 0, 1, 0.5f);
}

/// <summary>Sets the texture from base64.</summary>
/// <param name="number">The int number.</param>
/// <param name="base64String">The String base64String.</param>
public virtual void SetTextureFromBase64(int number, string base64String)
{
// 128 by 128 is only a starting size, because LoadImage replaces it with the decoded image's own
// size; invalid base64 throws in FromBase64String before any material is touched.
Texture2D tex2D = new Texture2D(128, 128);
bool decoded = tex2D.LoadImage(System.Convert.FromBase64String(base64String));
if (decoded && tex2D)
    {
        // Raises anisotropic filtering so the crest stays sharp when seen at a slant.
        tex2D.anisoLevel = 9;
        GameObject heroModelObj = (models[number].GetComponent(typeof(Hero)) as Hero).heroModelObject;
        if (heroModelObj)
        {
            // The material gets its own copy of the decoded texture, not tex2D itself.
            heroModelObj.GetComponent<UnityEngine.Renderer>().materials[1].mainTexture = (Texture)UnityEngine.Object.Instantiate(tex2D);
        }
    }
UnityEngine.Object.Destroy(tex2D);
}

/// <summary>Sets the texture from base64 for 0.</summary>
/// <param name="base64String">The String base64String.</param>
public virtual void SetTextureFromBase64For0(string base64String)
{
    // These wrappers give each of the four models its own entry point that takes only the base64
    // string.
    SetTextureFromBase64(0, base64String);
}

/// <summary>Sets the texture from base64 for 1.</summary>
/// <param name="base64String">The String base64String.</param>
public virtual void SetTextureFromBase64For1(string base64String)
{
    SetTextureFromBase64(1, base64String);
}

/// <summary>Sets the texture from base64 for 2.</summary>
/// <param name="base64String">The String base64String.</param>
public virtual void SetTextureFromBase64For2(string base64String)
{
    SetTextureFromBase64(2, base64String);
}

/// <summary>Sets the texture from base64 for 3.</summary>
/// <param name="base64String">The String base64String.</param>
public virtual void SetTextureFromBase64For3(string base64String)
{
    SetTextureFromBase64(3, base64String);
}

/// <summary>Sets the texture from WWW.</summary>
/// <param name="number">The int number.</param>
/// <param name="pngName">The String pngName.</param>
public virtual System.Collections.IEnumerator SetTextureFromWWW(int number, string pngName)
{
    // Two random numbers are added as a query string, so each request uses a different URL and a
    // cached copy of an earlier upload with the same name is not reused; for example, a.png
    // becomes .../teams_/uploads/a.png?rnd=4821_77310.
    string fileName = StaticVariables.domain3D + "/teams_/uploads/" + pngName + "?rnd=" + UnityEngine.Random.Range(1, 100000) + "_" + UnityEngine.Random.Range(1, 100000);
    WWW www = null;
    www = new WWW(fileName);
    // Yielding the WWW pauses the coroutine until the download has finished or failed.
    yield return www;
    GameObject obj = null;
    Texture2D crestTex = string.IsNullOrEmpty(www.error) ? www.texture : null;
    // If there is an error or no texture, nothing changes and the model keeps its previous crest.
    if (crestTex)
    {
        crestTex.anisoLevel = 9;
        obj = (models[number].GetComponent(typeof(Hero)) as Hero).heroModelObject;
        if (obj)
        {
            obj.GetComponent<UnityEngine.Renderer>().materials[1].mainTexture = crestTex;
        }
        else
        {
            UnityEngine.Object.Destroy(crestTex);
        }
    }
}

/// <summary>Sets the texture from WWW for 0.</summary>
/// <param name="pngName">The String pngName.</param>
public virtual void SetTextureFromWWWFor0(string pngName)
{
    // The download runs as a coroutine on this component, so it stops if this object is destroyed
    // or deactivated before it finishes.
    StartCoroutine(SetTextureFromWWW(0, pngName));
}

/// <summary>Sets the texture from WWW for 1.</summary>
/// <param name="pngName">The String pngName.</param>
public virtual void SetTextureFromWWWFor1(string pngName)
{
    StartCoroutine(SetTextureFromWWW(1, pngName));
}

/// <summary>Sets the texture from WWW for 2.</summary>
/// <param name="pngName">The String pngName.</param>
public virtual void SetTextureFromWWWFor2(string pngName)
{
    StartCoroutine(SetTextureFromWWW(2, pngName));
}

/// <summary>Sets the texture from WWW for 3.</summary>
/// <param name="pngName">The String pngName.</param>
public virtual void SetTextureFromWWWFor3(string pngName)
{
    StartCoroutine(SetTextureFromWWW(3, pngName));
}

/// <summary>Sets the color.</summary>
/// <param name="number">The int number.</param>
/// <param name="colorStr">The String colorStr.</param>
public virtual void SetColor(int number, string colorStr)
{
    CShirtColorSet colorSet = new CShirtColorSet();
    Color color2d;
    color2d = new Color();
    GameObject obj = (models[number].GetComponent(typeof(Hero)) as Hero).heroModelObject;
    // A string shorter than six characters, or a model without a hero object, leaves every colour
    // unchanged; only characters 0 to 5 are read, so the digits must come first and anything after
    // them is ignored.
    if (obj && Extensions.get_length(colorStr) >= 6)
    {
        // Each channel comes from two characters: the first one's HexToNumber value times 16, plus
        // the second one's, divided by 255; values 15 and 15 give 255/255 = 1, and values 8 and 0
        // give 128/255 ≈ 0.502.
        color2d.r = ((float)(GameManager.instance.HexToNumber(colorStr[0])*16+GameManager.instance.HexToNumber(colorStr[1]))/255);
        color2d.g = ((float)(GameManager.instance.HexToNumber(colorStr[2])*16+GameManager.instance.HexToNumber(colorStr[3]))/255);
        color2d.b = ((float)(GameManager.instance.HexToNumber(colorStr[4])*16+GameManager.instance.HexToNumber(colorStr[5]))/255);
        // The colour becomes the same low/high pair that Start uses, and the posts with the same
        // index are recoloured to match; unlike Start, this leaves the textures alone.
        colorSet = GameManager.instance.ColorToCShirtColorSet(color2d);
        obj.GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_Color", colorSet.lowColor);
        obj.GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_SpecColor", colorSet.highColor);
        goalPostsLeft[number].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_Color", colorSet.lowColor);
        goalPostsLeft[number].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_SpecColor", colorSet.highColor);
        goalPostsRight[number].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_Color", colorSet.lowColor);
        goalPostsRight[number].GetComponent<UnityEngine.Renderer>().materials[0].SetColor("_SpecColor", colorSet.highColor);
    }
}

/// <summary>Sets the color for 0.</summary>
/// <param name="colorStr">The String colorStr.</param>
public virtual void SetColorFor0(string colorStr)
{
    SetColor(0, colorStr);
}

/// <summary>Sets the color for 1.</summary>
/// <param name="colorStr">The String colorStr.</param>
public virtual void SetColorFor1(string colorStr)
{
    SetColor(1, colorStr);
}

/// <summary>Sets the color for 2.</summary>
/// <param name="colorStr">The String colorStr.</param>
public virtual void SetColorFor2(string colorStr)
{
    SetColor(2, colorStr);
}

/// <summary>Sets the color for 3.</summary>
/// <param name="colorStr">The String colorStr.</param>
public virtual void SetColorFor3(string colorStr)
{
    SetColor(3, colorStr);
}

public virtual void Main()
{
}
}
