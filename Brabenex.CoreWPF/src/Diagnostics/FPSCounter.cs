using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;

namespace Brabenex.Diagnostics
{
    /// <summary>
    /// Simple FPS Counter
    /// </summary>
    public class FPSCounter : INotifyPropertyChanged
    {
        /// <summary>
        /// Stopwatch used to determine when a second has passed
        /// </summary>
        private Stopwatch stopwatch = new Stopwatch();

        /// <summary>
        /// Used to count up how many frames were drawn in a given second
        /// </summary>
        private int frameCounter = 0;
        
        /// <summary>
        /// Keeps track of the last frame rate so we can read it at any time without having to perform any calculations
        /// </summary>
        private double fps = 0.0;

        /// <summary>
        /// Constructor. Hooks up our handler.
        /// </summary>
        public FPSCounter()
        {
            // Rendering fires once per frame WPF composes, on the UI thread; nothing here removes
            // the handler.
            CompositionTarget.Rendering += new EventHandler(CompositionTargetRendering);
        }

        /// <summary>
        /// The FPS of the last elapsed second
        /// </summary>
        public double FPS
        {
            get { return this.fps; }
        }

        public string FPSString
        {
            // N1 gives one decimal with the current culture's separators.
            get { return string.Format("{0:N1}", fps); }
        }

        void CompositionTargetRendering(object sender, EventArgs e)
        {
            // Post-increment counts the first frame as 1 while it starts the stopwatch. After a
            // reset the stopwatch keeps running, so later frames take the else branch.
            if (frameCounter++ == 0 && !stopwatch.IsRunning) // if this is the first frame drawn, start stopwatch
            {
                stopwatch.Start();
            }
            else // otherwise
            {
                // Dividing by the real elapsed time keeps the rate right when a frame lands past
                // the second; e.g. 61 frames over 1.016 s gives about 60.0.
                double elapsedSeconds = stopwatch.Elapsed.TotalSeconds;

                // check to see if we are about to pass a second
                if (elapsedSeconds >= 1)
                {
                    // if so, set fps and reset counters and stopwatch to nothing in preparation for the next second of counting
                    this.fps = frameCounter / elapsedSeconds;
                    this.frameCounter = 0;
                    this.stopwatch.Reset();
                    this.stopwatch.Start();
                }

                // Raised on every frame, even when fps has not changed.
                RaisePropertyChanged("FPS");
                RaisePropertyChanged("FPSString");
            }
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }

}
