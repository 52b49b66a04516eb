/*
 * Passes a SickLMS1xx to the TextItem base constructor and also keeps its own reference in laser.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.Sick.LMS1xx
{
    internal class LMS1xxTextItem : TextItem
    {
        private SickLMS1xx laser;

        public LMS1xxTextItem(SickLMS1xx laser)
            : base(laser)
        {
            this.laser = laser;
        }
    }
}
