/*
 * The menu's draggable window rects, the 2D shirt preview loaders and the external link entry.
 * A window is dragged by a bar of the given height along its top edge and kept on the screen. The
 * preview loaders fetch a code's two shirt textures from the site the way GameManager loads team
 * shirts, and drop a result whose code is no longer the one requested.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class MenuGame : MonoBehaviour
{
    /// <summary>
    /// A link button of the main menu: label, address and its size and offset.
    /// </summary>
    [Serializable]
    public class ExternalLink
    {
        public string label;
        public string url;
        public float width;
        public float height;
        public float x;
        public float y;

        public ExternalLink(string label, string url, float width, float height, float x, float y)
        {
            this.label = label;
            this.url = url;
            this.width = width;
            this.height = height;
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Returns the window rect kept in r, w by h, centred on its first use. A left press on the
    /// top dragH pixels outside exclude starts a drag, the window then follows the mouse until
    /// release, and it is always clamped to the screen.
    /// </summary>
    private Rect DraggableWindowRect(ref Rect r, float w, float h, float dragH, Rect exclude)
    {
        if (r.width <= 0f || r.height <= 0f)
            r = new Rect((Screen.width - w) * 0.5f, (Screen.height - h) * 0.5f, w, h);
        r.width = w;
        r.height = h;

        Event e = Event.current;
        if (e != null)
        {
            Rect bar = new Rect(r.x, r.y, w, dragH);
            if (e.type == EventType.MouseDown && e.button == 0 && bar.Contains(e.mousePosition) && !exclude.Contains(e.mousePosition))
            {
                _draggingWindow = true;
                _dragOffset = e.mousePosition - new Vector2(r.x, r.y);
                e.Use();
            }
            // The bar held the mouse before this move, which tells the dragged window apart from
            // others drawn in the same pass.
            else if (e.type == EventType.MouseDrag && _draggingWindow && bar.Contains(e.mousePosition - e.delta))
            {
                r.x = e.mousePosition.x - _dragOffset.x;
                r.y = e.mousePosition.y - _dragOffset.y;
                e.Use();
            }
            else if (e.type == EventType.MouseUp)
            {
                _draggingWindow = false;
            }
        }

        r.x = Mathf.Clamp(r.x, 0f, Mathf.Max(0f, Screen.width - w));
        r.y = Mathf.Clamp(r.y, 0f, Mathf.Max(0f, Screen.height - h));
        return r;
    }

    /// <summary>
    /// Loads the two preview textures of a shirt code, from domain3D/teams_/uploads/ under the
    /// ciphered code, as GameManager does. One texture serves both when the other is missing.
    /// Loading ends either way; a missing shirt leaves the textures empty.
    /// </summary>
    private IEnumerator LoadShirtPreview2D(string code)
    {
        string cipheredCode = StaticVariables.CipherCode(code);
        string domain = StaticVariables.domain3D ?? string.Empty;
        if (domain.EndsWith("/")) domain = domain.Substring(0, domain.Length - 1);

        Texture2D tex1 = null;
        Texture2D tex2 = null;
        if (!string.IsNullOrEmpty(cipheredCode))
        {
            WWW www1 = new WWW(domain + "/teams_/uploads/" + cipheredCode + "_1.png");
            yield return www1;
            tex1 = GameManager.ShirtTexture(www1);

            WWW www2 = new WWW(domain + "/teams_/uploads/" + cipheredCode + "_2.png");
            yield return www2;
            tex2 = GameManager.ShirtTexture(www2);
        }
        if (tex2 == null) tex2 = tex1;
        if (tex1 == null) tex1 = tex2;

        // A newer request owns the preview now.
        if (code != shirtPreviewRequestedCode)
            yield break;

        ClearShirtPreviewTextures();
        shirtPreviewTexture1 = tex1;
        shirtPreviewTexture2 = tex2;
        shirtPreviewLoading = false;
    }

    /// <summary>
    /// Tries random four-character codes until one has a shirt on the site, at most ten, and
    /// leaves the found code as the requested one, so ZASTOSUJ can apply it.
    /// </summary>
    private IEnumerator FindRandomShirtPreview()
    {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        const int attempts = 10;
        for (int i = 1; i <= attempts; i++)
        {
            string code = string.Empty;
            for (int c = 0; c < 4; c++)
                code += chars[UnityEngine.Random.Range(0, chars.Length)];
            randomShirtSearchStatus = "Losowanie koszulki... (próba " + i + "/" + attempts + ")";
            shirtPreviewRequestedCode = code;
            shirtPreviewLoading = true;
            yield return StartCoroutine(LoadShirtPreview2D(code));
            if (shirtPreviewTexture1 != null)
            {
                randomShirtSearchStatus = "Wylosowano koszulkę: " + code;
                randomShirtSearchActive = false;
                yield break;
            }
        }
        randomShirtSearchStatus = "Nie znaleziono koszulki po " + attempts + " próbach.";
        shirtPreviewLoading = false;
        randomShirtSearchActive = false;
    }
}
