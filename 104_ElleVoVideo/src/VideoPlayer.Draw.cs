/*
 * Draws freehand polylines onto video frames. CurveLine holds a pen size, a colour and a list of
 * points. CurveDraw keeps a reference to a caller-owned list of lines and paints every line with
 * at least two points, either onto an MFFrame or onto a Bitmap. Because the list is held by
 * reference, lines the caller adds or edits appear on the next draw.
 */
using System.Collections.Generic;
using System.Drawing;
using MFORMATSLib;

namespace ElleVo.Video
{
    public class CurveLine
    {
        public CurveLine()
        {
            PenSize = 1.0f;
            PenColor = Color.Black;
            PenPath = new List<Point>();
        }

        public float PenSize { get; set; }
        public Color PenColor { get; set; }
        public List<Point> PenPath { get; set; }
    }

    public class CurveDraw
    {
        private readonly List<CurveLine> _linesToDraw;

        public CurveDraw(List<CurveLine> linesToDraw)
        {
            _linesToDraw = linesToDraw;
        }

        /// <summary>
        /// MFrame2Bitmap swaps the local input for a clone and releases the passed frame. The
        /// bitmap wraps the clone's pixel memory, so the lines are drawn into that clone. Callers
        /// must use the returned frame; their own variable still refers to the released original.
        /// </summary>
        public MFFrame DrawFrame(MFFrame input)
        {
            if (input != null)
            {
                using (var bitmap = VideoPlayer.MFrame2Bitmap(ref input, out _))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    for (int i = 0; i < _linesToDraw.Count; i++)
                    {
                        var line = _linesToDraw[i];
                        // DrawLines needs two or more points, so a path with zero or one point is
                        // skipped.
                        if (line.PenPath.Count > 1)
                        {
                            graphics.DrawLines(new Pen(line.PenColor, line.PenSize), line.PenPath.ToArray());
                        }
                    }
                }

                return input;
            }

            return null;
        }
        public void DrawFrame(Bitmap bitmap)
        {
            using (var graphics = Graphics.FromImage(bitmap))
            {
                for (int i = 0; i < _linesToDraw.Count; i++)
                {
                    var line = _linesToDraw[i];
                    if (line.PenPath.Count > 1)
                    {
                        graphics.DrawLines(new Pen(line.PenColor, line.PenSize), line.PenPath.ToArray());
                    }
                }
            }
        }
    }

}
