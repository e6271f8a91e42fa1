/*
 * Renders one banner decoration in a single static call. It clamps the style and lays a faint dark
 * wash over the whole rectangle, then a switch issues a fixed sequence of DrawBannerBar and
 * DrawBannerFrame calls for the chosen look. Every colour in a case is either the accent with a
 * fixed alpha or the accent lerped toward white or black, so changing the accent recolours the
 * whole look. Positions are pixel offsets from the rectangle's edges or fractions of its width,
 * and several cases derive a repeat count from the width and spread items evenly between two
 * insets. Calls run in order, so later, brighter strokes are issued after the fainter glows
 * beneath them, and nothing is kept between calls.
 */
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// rect is in GUI pixels. Colours built with new Color(accent.r, accent.g, accent.b, a) replace
    /// the accent's alpha, while places that pass accent itself keep whatever alpha the caller gave
    /// it.
    /// </summary>
    public static void DrawBannerStylePattern(Rect rect, Color accent, int style)
    {
        // Clamping means the switch below always matches a case, so it needs no default: -3 draws
        // style 0 and 25 draws style 20.
        style = Mathf.Clamp(style, 0, 20);
        // The wash is issued first for every style, so each case's strokes come after it and sit
        // over the same dim base.
        Color dark = new Color(0.015f, 0.02f, 0.035f, 0.2f);
        DrawBannerBar(rect, dark);

        // These locals and bright are read only by styles 18 and 19; the other cases use
        // rect.width and rect.height directly.
        float width = rect.width;
        float height = rect.height;
        float centerX = rect.x + width * 0.5f;
        float centerY = rect.y + height * 0.5f;
        Color bright = new Color(accent.r, accent.g, accent.b, 0.55f);

        switch (style)
        {
            // Style 0 puts a 3-pixel frame at 0.22 alpha on the outer edge, then a 1-pixel accent
            // frame inset by 1 so it falls inside that band.
            case 0:
                Color frameColor1 = new Color(accent.r, accent.g, accent.b, 0.22f);
                DrawBannerFrame(rect, frameColor1, 3f);
                DrawBannerFrame(new Rect(rect.x + 1f, rect.y + 1f, rect.width - 2f, rect.height - 2f), accent, 1f);
                break;
            // Style 1 is style 0 plus a third, fainter-than-accent frame inset 5 horizontally and
            // 4 vertically, which leaves a gap between it and the two outer frames.
            case 1:
                Color outerColor = new Color(accent.r, accent.g, accent.b, 0.16f);
                Color innerColor = new Color(accent.r, accent.g, accent.b, 0.58f);
                DrawBannerFrame(rect, outerColor, 3f);
                DrawBannerFrame(new Rect(rect.x + 1f, rect.y + 1f, rect.width - 2f, rect.height - 2f), accent, 1f);
                DrawBannerFrame(new Rect(rect.x + 5f, rect.y + 4f, rect.width - 10f, rect.height - 8f), innerColor, 1f);
                break;
            // Style 2 decorates only the left edge: a 7-pixel soft rail, a 2-pixel accent stroke,
            // a thinner core line inset by 4, and 7-pixel accent caps at the top and bottom ends.
            case 2:
                Color railColor = new Color(accent.r, accent.g, accent.b, 0.18f);
                Color railCore = new Color(accent.r, accent.g, accent.b, 0.48f);
                DrawBannerBar(new Rect(rect.x, rect.y + 1f, 7f, rect.height - 2f), railColor);
                DrawBannerBar(new Rect(rect.x + 1f, rect.y + 2f, 2f, rect.height - 4f), accent);
                DrawBannerBar(new Rect(rect.x + 4f, rect.y + 4f, 1f, rect.height - 8f), railCore);
                DrawBannerBar(new Rect(rect.x + 1f, rect.y + 1f, 7f, 1f), accent);
                DrawBannerBar(new Rect(rect.x + 1f, rect.yMax - 2f, 7f, 1f), accent);
                break;
            // Style 3 draws soft 3-pixel bands along the top and bottom with 1-pixel accent lines
            // inside them, then four 2 by 4 corner blocks issued last so they are not covered by
            // the bands.
            case 3:
                Color cornerColor = new Color(accent.r, accent.g, accent.b, 0.2f);
                Color cornerCore = new Color(accent.r, accent.g, accent.b, 0.7f);
                DrawBannerBar(new Rect(rect.x + 3f, rect.y + 1f, rect.width - 6f, 3f), cornerColor);
                DrawBannerBar(new Rect(rect.x + 4f, rect.y + 2f, rect.width - 8f, 1f), accent);
                DrawBannerBar(new Rect(rect.x + 3f, rect.yMax - 4f, rect.width - 6f, 3f), cornerColor);
                DrawBannerBar(new Rect(rect.x + 4f, rect.yMax - 3f, rect.width - 8f, 1f), accent);
                DrawBannerBar(new Rect(rect.x + 3f, rect.y + 1f, 2f, 4f), cornerCore);
                DrawBannerBar(new Rect(rect.xMax - 5f, rect.y + 1f, 2f, 4f), cornerCore);
                DrawBannerBar(new Rect(rect.x + 3f, rect.yMax - 5f, 2f, 4f), cornerCore);
                DrawBannerBar(new Rect(rect.xMax - 5f, rect.yMax - 5f, 2f, 4f), cornerCore);
                break;
            case 4:
                Color shelfDark = new Color(accent.r, accent.g, accent.b, 0.18f);
                Color shelfAlt = new Color(accent.r, accent.g, accent.b, 0.62f);
                // Five shelves with 3-pixel gaps share the width left after a 7-pixel inset on
                // each side; the shelf width is positive only when rect.width exceeds 26.
                int shelves = 5;
                float gap = 3f;
                float inset = 7f;
                // For a 200-pixel banner: (200 - 14 - 12) / 5 = 34.8 pixels per shelf.
                float shelfWidth = (rect.width - inset * 2f - gap * (shelves - 1)) / shelves;
                for (int i = 0; i < shelves; i++)
                {
                    // Each shelf advances by its width plus one gap, so with the 200-pixel example
                    // shelf 2 starts at rect.x + 7 + 2 * 37.8 = rect.x + 82.6 and shelf 4 ends
                    // exactly 7 pixels before rect.xMax.
                    float x = rect.x + inset + i * (shelfWidth + gap);
                    // Even shelves use the full accent and odd ones the 0.62 alpha tint, which
                    // gives the alternating strip along the top and bottom.
                    Color shelf = i % 2 == 0 ? accent : shelfAlt;
                    DrawBannerBar(new Rect(x, rect.y + 1f, shelfWidth, 3f), shelfDark);
                    DrawBannerBar(new Rect(x, rect.y + 2f, shelfWidth, 1f), shelf);
                    DrawBannerBar(new Rect(x, rect.yMax - 4f, shelfWidth, 3f), shelfDark);
                    DrawBannerBar(new Rect(x, rect.yMax - 2f, shelfWidth, 1f), shelf);
                }
                // Two 2 by 4 studs on each side edge, at rect.y + 6 and rect.y + 13.
                for (int i = 0; i < 2; i++)
                {
                    float y = rect.y + 6f + i * 7f;
                    DrawBannerBar(new Rect(rect.x + 1f, y, 2f, 4f), accent);
                    DrawBannerBar(new Rect(rect.xMax - 3f, y, 2f, 4f), accent);
                }
                break;
            case 5:
                Color washDark = new Color(accent.r, accent.g, accent.b, 0.12f);
                Color edgeRule = new Color(accent.r, accent.g, accent.b, 0.5f);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 4f, rect.width - 4f, rect.height - 8f), washDark);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 2f, rect.width - 4f, 1f), edgeRule);
                DrawBannerBar(new Rect(rect.x + 2f, rect.yMax - 3f, rect.width - 4f, 1f), edgeRule);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 2f, 1f, rect.height - 4f), accent);
                DrawBannerBar(new Rect(rect.xMax - 3f, rect.y + 2f, 1f, rect.height - 4f), accent);
                break;
            case 6:
                Color brace = new Color(accent.r, accent.g, accent.b, 0.16f);
                Color braceCore = new Color(accent.r, accent.g, accent.b, 0.72f);
                Color brilliant = Color.Lerp(accent, Color.white, 0.4f);
                // The wing length follows 12 percent of the width but is held between 11 and 24:
                // width 100 gives 12, width 50 gives 11, width 300 gives 24.
                float wing = Mathf.Min(24f, Mathf.Max(11f, rect.width * 0.12f));
                float mid = rect.y + rect.height * 0.5f;
                // The two 7-pixel soft braces come first so the accent and core side lines drawn
                // next land on them.
                DrawBannerBar(new Rect(rect.x + 1f, rect.y + 2f, 7f, rect.height - 4f), brace);
                DrawBannerBar(new Rect(rect.xMax - 8f, rect.y + 2f, 7f, rect.height - 4f), brace);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 3f, 2f, rect.height - 6f), accent);
                DrawBannerBar(new Rect(rect.x + 6f, rect.y + 6f, 1f, rect.height - 12f), braceCore);
                DrawBannerBar(new Rect(rect.xMax - 4f, rect.y + 3f, 2f, rect.height - 6f), accent);
                DrawBannerBar(new Rect(rect.xMax - 7f, rect.y + 6f, 1f, rect.height - 12f), braceCore);
                // Each corner gets three stepped strokes, each shorter and further in: a 2-pixel
                // wing in the whitened colour, then a line at least 4 long, then one at least 3
                // long. With wing 11 those are 11, 7 and 3.
                DrawBannerBar(new Rect(rect.x + 3f, rect.y + 2f, wing, 2f), brilliant);
                DrawBannerBar(new Rect(rect.x + 6f, rect.y + 5f, Mathf.Max(4f, wing - 4f), 1f), accent);
                DrawBannerBar(new Rect(rect.x + 9f, rect.y + 7f, Mathf.Max(3f, wing - 8f), 1f), braceCore);
                // The right-hand wings mirror the left ones by measuring back from rect.xMax by
                // the wing length, so both sides stay the same size at any width.
                DrawBannerBar(new Rect(rect.xMax - wing - 3f, rect.y + 2f, wing, 2f), brilliant);
                DrawBannerBar(new Rect(rect.xMax - wing - 2f, rect.y + 5f, Mathf.Max(4f, wing - 4f), 1f), accent);
                DrawBannerBar(new Rect(rect.xMax - wing - 1f, rect.y + 7f, Mathf.Max(3f, wing - 8f), 1f), braceCore);
                DrawBannerBar(new Rect(rect.x + 3f, rect.yMax - 4f, wing, 2f), brilliant);
                DrawBannerBar(new Rect(rect.x + 6f, rect.yMax - 6f, Mathf.Max(4f, wing - 4f), 1f), accent);
                DrawBannerBar(new Rect(rect.x + 9f, rect.yMax - 8f, Mathf.Max(3f, wing - 8f), 1f), braceCore);
                DrawBannerBar(new Rect(rect.xMax - wing - 3f, rect.yMax - 4f, wing, 2f), brilliant);
                DrawBannerBar(new Rect(rect.xMax - wing - 2f, rect.yMax - 6f, Mathf.Max(4f, wing - 4f), 1f), accent);
                DrawBannerBar(new Rect(rect.xMax - wing - 1f, rect.yMax - 8f, Mathf.Max(3f, wing - 8f), 1f), braceCore);
                // Two small whitened dots at mid-height mark where the wings end, one on each
                // side, each 5 pixels past its wing's end.
                DrawBannerBar(new Rect(rect.x + wing + 5f, mid - 1f, 2f, 2f), brilliant);
                DrawBannerBar(new Rect(rect.xMax - wing - 7f, mid - 1f, 2f, 2f), brilliant);
                break;
            case 7:
                Color lattice = new Color(accent.r, accent.g, accent.b, 0.55f);
                Color brightStep = Color.Lerp(accent, Color.white, 0.35f);
                // The tooth count is the width divided by 32, held between 3 and 8: width 200
                // gives 6, width 64 gives 3, width 400 gives 8.
                int teeth = Mathf.Clamp(Mathf.FloorToInt(rect.width / 32f), 3, 8);
                float latticeInset = 8f;
                float latticeGap = 3f;
                // With width 200 and 6 teeth, (200 - 16 - 15) / 6 is about 28.2 pixels per tooth.
                float toothWidth = (rect.width - latticeInset * 2f - latticeGap * (teeth - 1)) / teeth;
                for (int i = 0; i < teeth; i++)
                {
                    float x = rect.x + latticeInset + i * (toothWidth + latticeGap);
                    // Top and bottom pick opposite colours for the same index, so a bright tooth
                    // on top sits over a plain one below.
                    Color topColor = i % 2 == 0 ? brightStep : lattice;
                    Color bottomColor = i % 2 == 0 ? lattice : brightStep;
                    DrawBannerBar(new Rect(x, rect.y + 2f, toothWidth, 2f), topColor);
                    DrawBannerBar(new Rect(x, rect.yMax - 4f, toothWidth, 2f), bottomColor);
                }
                for (int i = 0; i < 2; i++)
                {
                    float y = rect.y + 7f + i * 8f;
                    DrawBannerBar(new Rect(rect.x + 2f, y, 2f, 4f), brightStep);
                    DrawBannerBar(new Rect(rect.xMax - 4f, y, 2f, 4f), brightStep);
                }
                // Eight accent strokes form an L-shaped bracket in each corner: a 7-pixel
                // horizontal arm and a 5-pixel vertical arm meeting 2 pixels in from the edges.
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 2f, 7f, 1f), accent);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 2f, 1f, 5f), accent);
                DrawBannerBar(new Rect(rect.xMax - 9f, rect.y + 2f, 7f, 1f), accent);
                DrawBannerBar(new Rect(rect.xMax - 3f, rect.y + 2f, 1f, 5f), accent);
                DrawBannerBar(new Rect(rect.x + 2f, rect.yMax - 3f, 7f, 1f), accent);
                DrawBannerBar(new Rect(rect.x + 2f, rect.yMax - 7f, 1f, 5f), accent);
                DrawBannerBar(new Rect(rect.xMax - 9f, rect.yMax - 3f, 7f, 1f), accent);
                DrawBannerBar(new Rect(rect.xMax - 3f, rect.yMax - 7f, 1f, 5f), accent);
                break;
            case 8:
                Color spark = new Color(accent.r, accent.g, accent.b, 0.58f);
                Color sparkWhite = Color.Lerp(accent, Color.white, 0.4f);
                float sparkInset = 5f;
                // The spark count is the width divided by 18, held between 4 and 20; the lower
                // bound keeps the divisor count - 1 at 3 or more. Width 200 gives 11 sparks spaced
                // (200 - 10) / 10 = 19 apart.
                int count = Mathf.Clamp(Mathf.FloorToInt(rect.width / 18f), 4, 20);
                float sparkStep = (rect.width - sparkInset * 2f) / (count - 1);
                for (int i = 0; i < count; i++)
                {
                    // Every fourth spark, from index 0, is 3 pixels square; the rest are 2.
                    float size = i % 4 == 0 ? 3f : 2f;
                    float x = rect.x + sparkInset + i * sparkStep;
                    // Multiples of 3 take the whitened colour first, then even indexes take the
                    // accent and odd ones the 0.58 tint: indexes 0 to 6 run white, tint, accent,
                    // white, accent, tint, white.
                    Color sparkColor = i % 3 == 0 ? sparkWhite : i % 2 == 0 ? accent : spark;
                    DrawBannerBar(new Rect(x, rect.y + 1f, size, size), sparkColor);
                    // The bottom spark is nudged right by 35 percent of a step on even indexes and
                    // left by 25 percent on odd ones, then clamped so it stays between the insets.
                    // With step 19, spark 0 moves 6.65 right and spark 1 moves 4.75 left.
                    DrawBannerBar(new Rect(Mathf.Clamp(x + (i % 2 == 0 ? sparkStep * 0.35f : -sparkStep * 0.25f), rect.x + sparkInset, rect.xMax - sparkInset - size), rect.yMax - size - 1f, size, size), sparkColor);
                }
                // Four 3-pixel accent squares mark the corners after the spark rows.
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 1f, 3f, 3f), accent);
                DrawBannerBar(new Rect(rect.xMax - 5f, rect.y + 1f, 3f, 3f), accent);
                DrawBannerBar(new Rect(rect.x + 2f, rect.yMax - 4f, 3f, 3f), accent);
                DrawBannerBar(new Rect(rect.xMax - 5f, rect.yMax - 4f, 3f, 3f), accent);
                break;
            case 9:
                Color x_cyan = new Color(accent.r, accent.g, accent.b, 0.68f);
                Color xGlow = new Color(accent.r, accent.g, accent.b, 0.18f);
                Color core = Color.Lerp(accent, Color.white, 0.35f);
                // Two nodes sit at 28 and 72 percent of the width; the rails are measured against
                // them.
                float leftNode = rect.x + rect.width * 0.28f;
                float rightNode = rect.x + rect.width * 0.72f;
                float top = rect.y + 2f;
                float bottom = rect.yMax - 3f;
                // The top rail is split into three pieces ending 4 pixels either side of each
                // node. With width 200 the left node is at rect.x + 56, so the first piece runs
                // from rect.x + 5 for 47 pixels and stops at rect.x + 52.
                DrawBannerBar(new Rect(rect.x + 5f, top, leftNode - rect.x - 9f, 1f), x_cyan);
                DrawBannerBar(new Rect(leftNode + 4f, top, rightNode - leftNode - 8f, 1f), x_cyan);
                DrawBannerBar(new Rect(rightNode + 4f, top, rect.xMax - rightNode - 9f, 1f), x_cyan);
                // The bottom rail is two pieces: the first runs from the left inset straight past
                // the left node to 4 pixels before the right node, so only the right node has a
                // gap below.
                DrawBannerBar(new Rect(rect.x + 5f, bottom, rightNode - rect.x - 9f, 1f), x_cyan);
                DrawBannerBar(new Rect(rightNode + 4f, bottom, rect.xMax - rightNode - 9f, 1f), x_cyan);
                // Glows at 0.18 alpha, 8 by 5, are issued before the 4-pixel node squares so the
                // squares land on them.
                DrawBannerBar(new Rect(leftNode - 4f, rect.y + 1f, 8f, 5f), xGlow);
                DrawBannerBar(new Rect(rightNode - 4f, rect.y + 1f, 8f, 5f), xGlow);
                DrawBannerBar(new Rect(leftNode - 4f, rect.yMax - 6f, 8f, 5f), xGlow);
                DrawBannerBar(new Rect(rightNode - 4f, rect.yMax - 6f, 8f, 5f), xGlow);
                // The whitened core and the plain accent swap diagonally: top-left and
                // bottom-right are whitened, top-right and bottom-left are accent.
                DrawBannerBar(new Rect(leftNode - 2f, rect.y + 1f, 4f, 4f), core);
                DrawBannerBar(new Rect(rightNode - 2f, rect.y + 1f, 4f, 4f), accent);
                DrawBannerBar(new Rect(leftNode - 2f, rect.yMax - 5f, 4f, 4f), accent);
                DrawBannerBar(new Rect(rightNode - 2f, rect.yMax - 5f, 4f, 4f), core);
                // Short 3-pixel stems drop from each top node and rise from each bottom node; the
                // left one is 1 pixel to the left of its node position and the right one sits on
                // its node position.
                DrawBannerBar(new Rect(leftNode - 1f, rect.y + 5f, 1f, 3f), x_cyan);
                DrawBannerBar(new Rect(rightNode, rect.y + 5f, 1f, 3f), x_cyan);
                DrawBannerBar(new Rect(leftNode - 1f, rect.yMax - 8f, 1f, 3f), x_cyan);
                DrawBannerBar(new Rect(rightNode, rect.yMax - 8f, 1f, 3f), x_cyan);
                break;
            case 10:
                Color dash = new Color(accent.r, accent.g, accent.b, 0.12f);
                Color dashStrong = new Color(accent.r, accent.g, accent.b, 0.48f);
                Color dashWhite = Color.Lerp(accent, Color.white, 0.42f);
                // The segment count is the width divided by 24, held between 4 and 12: width 200
                // gives 8, and the step is (200 - 12) / 8 = 23.5.
                int segments = Mathf.Clamp(Mathf.FloorToInt(rect.width / 24f), 4, 12);
                float dashInset = 6f;
                float step = (rect.width - dashInset * 2f) / segments;
                // Each dash is 1.3 steps long (30.55 in the example), so neighbouring dashes
                // overlap by about 7 pixels instead of leaving gaps.
                float dashLength = step * 1.3f;
                for (int i = 0; i < segments; i++)
                {
                    float x = rect.x + dashInset + i * step;
                    // Odd top dashes drop 1.5 pixels and even bottom dashes rise 1.5, so the two
                    // rows zigzag in opposite phase.
                    float offset = i % 2 == 0 ? 0f : 1.5f;
                    // Every third dash from index 0 gets the whitened inner line; the rest get the
                    // 0.48 tint.
                    Color partial = i % 3 == 0 ? dashWhite : dashStrong;
                    DrawBannerBar(new Rect(x, rect.y + 1f + offset, dashLength, 3f), dash);
                    // The inner line is inset 1 pixel at each end and one row down from its
                    // 3-pixel glow, so the glow frames it on all sides.
                    DrawBannerBar(new Rect(x + 1f, rect.y + 2f + offset, dashLength - 2f, 1f), partial);
                    float lower = i % 2 == 0 ? 1.5f : 0f;
                    DrawBannerBar(new Rect(x, rect.yMax - 4f - lower, dashLength, 3f), dash);
                    DrawBannerBar(new Rect(x + 1f, rect.yMax - 3f - lower, dashLength - 2f, 1f), partial);
                }
                break;
            case 11:
                Color simpleRule = new Color(accent.r, accent.g, accent.b, 0.55f);
                Color simpleGlow = new Color(accent.r, accent.g, accent.b, 0.14f);
                Color simpleCore = Color.Lerp(accent, Color.white, 0.42f);
                // Same node positions as style 9, but here both top and bottom rules are split
                // into three pieces with 8-pixel gaps at each node.
                float simpleLeft = rect.x + rect.width * 0.28f;
                float simpleRight = rect.x + rect.width * 0.72f;
                float simpleTop = rect.y + 1f;
                // simpleBottom is yMax - 6 so the 6-pixel glow below ends exactly at the bottom
                // edge, mirroring the top glow that starts 1 pixel down.
                float simpleBottom = rect.yMax - 6f;
                DrawBannerBar(new Rect(rect.x + 5f, rect.y + 2f, simpleLeft - rect.x - 9f, 1f), simpleRule);
                DrawBannerBar(new Rect(simpleLeft + 4f, rect.y + 2f, simpleRight - simpleLeft - 8f, 1f), simpleRule);
                DrawBannerBar(new Rect(simpleRight + 4f, rect.y + 2f, rect.xMax - simpleRight - 9f, 1f), simpleRule);
                DrawBannerBar(new Rect(rect.x + 5f, rect.yMax - 3f, simpleLeft - rect.x - 9f, 1f), simpleRule);
                DrawBannerBar(new Rect(simpleLeft + 4f, rect.yMax - 3f, simpleRight - simpleLeft - 8f, 1f), simpleRule);
                DrawBannerBar(new Rect(simpleRight + 4f, rect.yMax - 3f, rect.xMax - simpleRight - 9f, 1f), simpleRule);
                DrawBannerBar(new Rect(simpleLeft - 4f, simpleTop, 8f, 6f), simpleGlow);
                DrawBannerBar(new Rect(simpleRight - 4f, simpleTop, 8f, 6f), simpleGlow);
                DrawBannerBar(new Rect(simpleLeft - 4f, simpleBottom, 8f, 6f), simpleGlow);
                DrawBannerBar(new Rect(simpleRight - 4f, simpleBottom, 8f, 6f), simpleGlow);
                // Each node is a small diamond of three stacked strokes, a 2-wide whitened tip, a
                // 4 by 2 accent middle and another 2-wide tip, issued after the glows so it lands
                // on them.
                DrawBannerBar(new Rect(simpleLeft - 1f, rect.y + 1f, 2f, 1f), simpleCore);
                DrawBannerBar(new Rect(simpleLeft - 2f, rect.y + 2f, 4f, 2f), accent);
                DrawBannerBar(new Rect(simpleLeft - 1f, rect.y + 4f, 2f, 1f), simpleCore);
                DrawBannerBar(new Rect(simpleRight - 1f, rect.y + 1f, 2f, 1f), simpleCore);
                DrawBannerBar(new Rect(simpleRight - 2f, rect.y + 2f, 4f, 2f), accent);
                DrawBannerBar(new Rect(simpleRight - 1f, rect.y + 4f, 2f, 1f), simpleCore);
                DrawBannerBar(new Rect(simpleLeft - 1f, rect.yMax - 5f, 2f, 1f), simpleCore);
                DrawBannerBar(new Rect(simpleLeft - 2f, rect.yMax - 4f, 4f, 2f), accent);
                DrawBannerBar(new Rect(simpleLeft - 1f, rect.yMax - 2f, 2f, 1f), simpleCore);
                DrawBannerBar(new Rect(simpleRight - 1f, rect.yMax - 5f, 2f, 1f), simpleCore);
                DrawBannerBar(new Rect(simpleRight - 2f, rect.yMax - 4f, 4f, 2f), accent);
                DrawBannerBar(new Rect(simpleRight - 1f, rect.yMax - 2f, 2f, 1f), simpleCore);
                break;
            case 12:
                Color marker = new Color(accent.r, accent.g, accent.b, 0.12f);
                Color markerStrong = new Color(accent.r, accent.g, accent.b, 0.65f);
                Color markerCore = Color.Lerp(accent, Color.white, 0.42f);
                // The marker count is the width divided by 30, held between 3 and 14; at least 3
                // keeps the divisor markerCount - 1 above zero. Width 200 gives 6 markers, 37.6
                // apart.
                int markerCount = Mathf.Clamp(Mathf.FloorToInt(rect.width / 30f), 3, 14);
                float markerInset = 6f;
                float markerStep = (rect.width - markerInset * 2f) / (markerCount - 1);
                // Tails are 28 percent of the step but never longer than 8: step 37.6 gives 8,
                // step 24 gives 6.72.
                float tail = Mathf.Min(8f, markerStep * 0.28f);
                for (int i = 0; i < markerCount; i++)
                {
                    float x = rect.x + markerInset + i * markerStep;
                    // Every marker is a 10 by 5 glow centred on x with a diamond inside, repeated
                    // upside down at the bottom edge.
                    DrawBannerBar(new Rect(x - 5f, rect.y + 1f, 10f, 5f), marker);
                    DrawBannerBar(new Rect(x - 1f, rect.y + 1f, 2f, 1f), markerCore);
                    DrawBannerBar(new Rect(x - 2f, rect.y + 2f, 4f, 2f), accent);
                    DrawBannerBar(new Rect(x - 1f, rect.y + 4f, 2f, 1f), markerCore);
                    // One tail starts at x - tail - 3 and the other at x + 3, leaving a gap either
                    // side of the diamond.
                    DrawBannerBar(new Rect(x - tail - 3f, rect.y + 4f, tail, 1f), markerStrong);
                    DrawBannerBar(new Rect(x + 3f, rect.y + 4f, tail, 1f), markerStrong);
                    DrawBannerBar(new Rect(x - 5f, rect.yMax - 6f, 10f, 5f), marker);
                    DrawBannerBar(new Rect(x - 1f, rect.yMax - 2f, 2f, 1f), markerCore);
                    DrawBannerBar(new Rect(x - 2f, rect.yMax - 4f, 4f, 2f), accent);
                    DrawBannerBar(new Rect(x - 1f, rect.yMax - 5f, 2f, 1f), markerCore);
                    DrawBannerBar(new Rect(x - tail - 3f, rect.yMax - 5f, tail, 1f), markerStrong);
                    DrawBannerBar(new Rect(x + 3f, rect.yMax - 5f, tail, 1f), markerStrong);
                }
                break;
            case 13:
                Color edge = new Color(accent.r, accent.g, accent.b, 0.16f);
                Color edgeGlow = new Color(accent.r, accent.g, accent.b, 0.72f);
                Color magic = Color.Lerp(accent, Color.white, 0.35f);
                // The wedge is 20 percent of the width but at most 16; the top and bottom bands
                // fill the middle between the two wedges. Width 200 gives wedge 16 and middle 168.
                float wedge = Mathf.Min(16f, rect.width * 0.2f);
                float middle = rect.width - wedge * 2f;
                // The side rules start 8 pixels down and are at least 4 tall: height 30 gives 14.
                float sideHeight = Mathf.Max(4f, rect.height - 16f);
                DrawBannerBar(new Rect(rect.x + wedge, rect.y + 1f, middle, 3f), edge);
                DrawBannerBar(new Rect(rect.x + wedge + 2f, rect.y + 2f, middle - 4f, 1f), magic);
                DrawBannerBar(new Rect(rect.x + wedge, rect.yMax - 4f, middle, 3f), edge);
                DrawBannerBar(new Rect(rect.x + wedge + 2f, rect.yMax - 3f, middle - 4f, 1f), magic);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 8f, 3f, sideHeight), edge);
                DrawBannerBar(new Rect(rect.x + 3f, rect.y + 8f, 1f, sideHeight), accent);
                DrawBannerBar(new Rect(rect.xMax - 5f, rect.y + 8f, 3f, sideHeight), edge);
                DrawBannerBar(new Rect(rect.xMax - 4f, rect.y + 8f, 1f, sideHeight), accent);
                // Three 1-pixel strokes step up diagonally toward each top corner, the last
                // running from rect.x + 10 to rect.x + wedge where it meets the top band; the
                // bottom corners repeat this upside down.
                DrawBannerBar(new Rect(rect.x + 3f, rect.y + 6f, 5f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.x + 6f, rect.y + 4f, 7f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.x + 10f, rect.y + 2f, wedge - 10f, 1f), accent);
                DrawBannerBar(new Rect(rect.xMax - 8f, rect.y + 6f, 5f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.xMax - 13f, rect.y + 4f, 7f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.xMax - wedge, rect.y + 2f, wedge - 10f, 1f), accent);
                DrawBannerBar(new Rect(rect.x + 3f, rect.yMax - 7f, 5f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.x + 6f, rect.yMax - 5f, 7f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.x + 10f, rect.yMax - 3f, wedge - 10f, 1f), accent);
                DrawBannerBar(new Rect(rect.xMax - 8f, rect.yMax - 7f, 5f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.xMax - 13f, rect.yMax - 5f, 7f, 1f), edgeGlow);
                DrawBannerBar(new Rect(rect.xMax - wedge, rect.yMax - 3f, wedge - 10f, 1f), accent);
                break;
            case 14:
                Color slotDark = new Color(accent.r, accent.g, accent.b, 0.14f);
                Color slotEdge = new Color(accent.r, accent.g, accent.b, 0.72f);
                Color slotCore = Color.Lerp(accent, Color.white, 0.38f);
                // Slot width follows 10 percent of the width but is held between 6 and 10: width
                // 80 gives 8.
                float narrow = Mathf.Min(10f, Mathf.Max(6f, rect.width * 0.1f));
                float slotHeight = Mathf.Max(8f, rect.height - 8f);
                // The slots are at least 8 tall and centred vertically: with height 30 the slot is
                // 22 tall and starts at rect.y + 4.
                float slotY = rect.y + (rect.height - slotHeight) * 0.5f;
                // Slots are centred on the quarter and three-quarter points by subtracting half
                // the slot width.
                float left = rect.x + rect.width * 0.25f - narrow * 0.5f;
                float right = rect.x + rect.width * 0.75f - narrow * 0.5f;
                Rect leftSlot = new Rect(left, slotY, narrow, slotHeight);
                Rect rightSlot = new Rect(right, slotY, narrow, slotHeight);
                // Each glow is the slot grown by 2 on every side and is issued before the frame
                // and core line so they land on it.
                DrawBannerBar(new Rect(leftSlot.x - 2f, leftSlot.y - 2f, narrow + 4f, slotHeight + 4f), slotDark);
                DrawBannerBar(new Rect(rightSlot.x - 2f, rightSlot.y - 2f, narrow + 4f, slotHeight + 4f), slotDark);
                DrawBannerFrame(leftSlot, slotEdge, 1f);
                DrawBannerFrame(rightSlot, slotEdge, 1f);
                // The whitened core is a 2-pixel vertical line down the slot's middle, stopping 3
                // pixels short of each end.
                DrawBannerBar(new Rect(leftSlot.x + narrow * 0.5f - 1f, leftSlot.y + 3f, 2f, slotHeight - 6f), slotCore);
                DrawBannerBar(new Rect(rightSlot.x + narrow * 0.5f - 1f, rightSlot.y + 3f, 2f, slotHeight - 6f), slotCore);
                // The 3-pixel ticks point outward: they sit left of the left slot and right of the
                // right slot.
                DrawBannerBar(new Rect(leftSlot.x - 3f, leftSlot.y + 2f, 3f, 1f), accent);
                DrawBannerBar(new Rect(leftSlot.x - 3f, leftSlot.yMax - 3f, 3f, 1f), accent);
                DrawBannerBar(new Rect(rightSlot.xMax, rightSlot.y + 2f, 3f, 1f), accent);
                DrawBannerBar(new Rect(rightSlot.xMax, rightSlot.yMax - 3f, 3f, 1f), accent);
                break;
            case 15:
                Color monument = new Color(accent.r, accent.g, accent.b, 0.55f);
                Color monumentCore = Color.Lerp(accent, Color.white, 0.45f);
                // The mark count is the width divided by 34, held between 3 and 10, spread between
                // 8-pixel insets: width 200 gives 5 marks, 46 apart.
                int marks = Mathf.Clamp(Mathf.FloorToInt(rect.width / 34f), 3, 10);
                float markInset = 8f;
                float markStep = (rect.width - markInset * 2f) / (marks - 1);
                for (int i = 0; i < marks; i++)
                {
                    float x = rect.x + markInset + i * markStep;
                    // Odd marks sit 1 pixel lower on top and 1 pixel higher at the bottom, which
                    // staggers the row.
                    float offset = i % 2 == 0 ? 0f : 1f;
                    // Every third mark from index 0 gets a 2-pixel stem and the extra flags below;
                    // the rest get 1-pixel stems.
                    float markWidth = i % 3 == 0 ? 2f : 1f;
                    Color stemColor = i % 2 == 0 ? monumentCore : monument;
                    float y = rect.y + 3f + offset;
                    // Each mark is an 8-pixel crossbar, a 7-pixel stem through it and a 3-pixel
                    // core square at the crossing.
                    DrawBannerBar(new Rect(x - 3f, y, 8f, 1f), monument);
                    DrawBannerBar(new Rect(x, y - 3f, markWidth, 7f), stemColor);
                    DrawBannerBar(new Rect(x - 1f, y - 1f, 3f, 3f), monumentCore);
                    float low = rect.yMax - 4f - offset;
                    DrawBannerBar(new Rect(x - 3f, low, 8f, 1f), monument);
                    DrawBannerBar(new Rect(x, low - 3f, markWidth, 7f), stemColor);
                    DrawBannerBar(new Rect(x - 1f, low - 1f, 3f, 3f), monumentCore);
                    if (i % 3 == 0)
                    {
                        // The extra flags go up and to the right of the top mark and down and to
                        // the left of the bottom mark, so they point opposite ways.
                        DrawBannerBar(new Rect(x + 4f, y - 2f, 5f, 1f), monument);
                        DrawBannerBar(new Rect(x - 9f, low + 2f, 5f, 1f), monument);
                    }
                }
                break;
            case 16:
                Color drift = new Color(accent.r, accent.g, accent.b, 0.12f);
                Color driftTrack = new Color(accent.r, accent.g, accent.b, 0.58f);
                Color driftSpark = Color.Lerp(accent, Color.white, 0.38f);
                // Style 16 is deliberately uneven: every stroke is placed at its own fraction of
                // the width. With width 200 the top glow runs 96 pixels from rect.x + 4 with a
                // 69-pixel whitened line inside it.
                float center1 = rect.width * 0.48f;
                // track is the banner's vertical middle; the mid glow and the small dot near the
                // right edge are placed from it.
                float track = rect.y + rect.height * 0.5f;
                DrawBannerBar(new Rect(rect.x + 4f, rect.y + 2f, center1, 3f), drift);
                DrawBannerBar(new Rect(rect.x + 7f, rect.y + 3f, center1 * 0.72f, 1f), driftSpark);
                DrawBannerBar(new Rect(rect.x + rect.width * 0.76f, rect.y + 5f, rect.width * 0.17f, 2f), driftTrack);
                DrawBannerBar(new Rect(rect.x + rect.width * 0.18f, track - 1f, rect.width * 0.24f, 2f), drift);
                DrawBannerBar(new Rect(rect.x + rect.width * 0.39f, rect.yMax - 5f, rect.width * 0.55f, 3f), drift);
                DrawBannerBar(new Rect(rect.x + rect.width * 0.48f, rect.yMax - 3f, rect.width * 0.38f, 1f), driftSpark);
                DrawBannerBar(new Rect(rect.x + rect.width * 0.3f, rect.y + 6f, 3f, 2f), accent);
                DrawBannerBar(new Rect(rect.x + rect.width * 0.67f, rect.yMax - 8f, 4f, 2f), accent);
                DrawBannerBar(new Rect(rect.x + rect.width * 0.88f, track + 2f, 2f, 2f), driftTrack);
                break;
            case 17:
                Color split = new Color(accent.r, accent.g, accent.b, 0.14f);
                Color halfStrong = new Color(accent.r, accent.g, accent.b, 0.24f);
                Color halfWhite = Color.Lerp(accent, Color.white, 0.38f);
                Color halfShade = Color.Lerp(accent, Color.black, 0.38f);
                // The inset is 13 percent of the width but at most 10: width 60 gives 7.8.
                float halfInset = Mathf.Min(10f, rect.width * 0.13f);
                float halfMid = rect.y + rect.height * 0.5f;
                // Two overlapping fills come first: a wide one inset from the sides and a shorter
                // one nearly edge to edge, so the strokes after them sit on a double-tinted
                // middle.
                DrawBannerBar(new Rect(rect.x + halfInset, rect.y + 3f, rect.width - halfInset * 2f, rect.height - 6f), split);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 6f, rect.width - 4f, rect.height - 12f), halfStrong);
                DrawBannerBar(new Rect(rect.x + 5f, rect.y + 3f, rect.width * 0.22f, 2f), split);
                DrawBannerBar(new Rect(rect.x + 2f, rect.y + 6f, rect.width * 0.18f, 3f), halfStrong);
                // The bottom strokes use the accent lerped toward black while the top strokes use
                // faint or whitened colours, so the top reads lit and the bottom shaded.
                DrawBannerBar(new Rect(rect.x + 5f, rect.yMax - 5f, rect.width * 0.22f, 2f), halfShade);
                DrawBannerBar(new Rect(rect.xMax - rect.width * 0.22f - 5f, rect.y + 3f, rect.width * 0.22f, 2f), split);
                DrawBannerBar(new Rect(rect.xMax - rect.width * 0.18f - 2f, rect.y + 6f, rect.width * 0.18f, 3f), halfStrong);
                DrawBannerBar(new Rect(rect.xMax - rect.width * 0.22f - 5f, rect.yMax - 5f, rect.width * 0.22f, 2f), halfShade);
                DrawBannerBar(new Rect(rect.x + halfInset + 2f, rect.y + 3f, rect.width - halfInset * 2f - 4f, 1f), halfWhite);
                DrawBannerBar(new Rect(rect.x + halfInset + 2f, rect.yMax - 4f, rect.width - halfInset * 2f - 4f, 1f), halfShade);
                // Two small whitened marks sit at mid-height, 3 pixels in from each side.
                DrawBannerBar(new Rect(rect.x + 3f, halfMid - 1f, 3f, 2f), halfWhite);
                DrawBannerBar(new Rect(rect.xMax - 6f, halfMid - 1f, 3f, 2f), halfWhite);
                break;
            case 18:
                DrawBannerFrame(new Rect(rect.x + 4f, rect.y + 3f, width - 8f, height - 6f), accent, 1f);
                DrawBannerBar(new Rect(rect.x, centerY - 2f, 5f, 4f), accent);
                DrawBannerBar(new Rect(rect.xMax - 5f, centerY - 2f, 5f, 4f), accent);
                DrawBannerBar(new Rect(rect.x + 10f, rect.y + 6f, width - 20f, 1f), bright);
                break;
            case 19:
                DrawBannerBar(new Rect(rect.x + 5f, rect.y + 2f, width - 10f, 1f), bright);
                DrawBannerBar(new Rect(rect.x + 5f, rect.yMax - 3f, width - 10f, 1f), bright);
                for (int i = 0; i < 5; i++)
                {
                    // Bar heights rise to the middle and fall again: indexes 0 to 4 give 4, 7, 10,
                    // 7 and 4, since the middle adds 2 * 3 and the others add their distance from
                    // the nearer end times 3.
                    float magnitude = 4f + (i == 2 ? 2f : (i <= 2 ? i : 4 - i)) * 3f;
                    // The five 3-pixel bars are 6 apart starting at centerX - 13, so they span
                    // centerX - 13 to centerX + 14, and each is centred vertically on centerY.
                    DrawBannerBar(new Rect(centerX - 13f + i * 6f, centerY - magnitude * 0.5f, 3f, magnitude), accent);
                }
                break;
            case 20:
                // Style 20 is only a 1-pixel frame inset by 1, at 0.92 alpha.
                Color full = new Color(accent.r, accent.g, accent.b, 0.92f);
                DrawBannerFrame(new Rect(rect.x + 1f, rect.y + 1f, rect.width - 2f, rect.height - 2f), full, 1f);
                break;
        }
        // This runs after every case, so GUI.color is white when the method returns whichever
        // style was drawn.
        GUI.color = Color.white;
    }
}
