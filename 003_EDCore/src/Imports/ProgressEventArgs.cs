using System;

namespace DradaVia.ED.Gov
{
    /// <summary>
    /// Progress of a long running job: either one more step done, or the position and range of the job.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Reports one more step done
        /// </summary>
        public ProgressEventArgs()
        {
            IsStep = true;
        }

        /// <summary>
        /// Reports the position and range of the job
        /// </summary>
        /// <param name="value">Steps done</param>
        /// <param name="maximum">Steps in all</param>
        /// <param name="showcount">True to show the steps done out of all</param>
        public ProgressEventArgs(int value, int maximum, bool showcount = false)
        {
            Value = value;
            Maximum = maximum;
            ShowCount = showcount;
        }

        /// <summary>
        /// True when one more step is done
        /// </summary>
        public bool IsStep { get; }

        /// <summary>
        /// Steps done
        /// </summary>
        public int Value { get; }

        /// <summary>
        /// Steps in all
        /// </summary>
        public int Maximum { get; }

        /// <summary>
        /// True to show the steps done out of all
        /// </summary>
        public bool ShowCount { get; }
    }
}
