/*
 * Rebuilds a settings text from numbered fragments that must arrive strictly in order. The
 * constructor takes fragment 1, and AddFragment expects index 2 and then each following index
 * until totalFragments is reached.
 */
using System;
using System.Text;

namespace ElleVo.IO.Lodestar.Models
{
    class SettingsBuilder
    {
        private readonly StringBuilder settings;
        private readonly int totalFragments;
        private int nextExpectedIndex;

        public SettingsBuilder(int totalFragments, string initialFragment)
        {
            this.totalFragments = totalFragments;

            settings = new StringBuilder(initialFragment);
            nextExpectedIndex = 2;
            IsComplete = totalFragments == 1;
        }

        public bool IsComplete { get; private set; }

        public string Settings => settings.ToString();

        /// <summary>
        /// A wrong index throws and leaves the text unchanged. With a total of 3, the order is the
        /// initial fragment, then 2, then 3, and adding 3 sets IsComplete.
        /// </summary>
        public void AddFragment(int index, string fragment)
        {
            if (nextExpectedIndex == index)
            {
                settings.Append(fragment);
                ++nextExpectedIndex;
            }
            else
            {
                throw new ArgumentException("Unexpected fragment");
            }

            if (index == totalFragments)
            {
                IsComplete = true;
            }
        }
    }
}
