// Stand-in for HardCodeLab Tutorial Master (namespace HardCodeLab.TutorialMaster): TutorialMaster.tutorial
// plays one tutorial at a time; its stages are scene content, so it plays until Stop (the tutorial's end).
using UnityEngine;

namespace HardCodeLab.TutorialMaster
{
    public class TutorialMaster
    {
        public static readonly TutorialMaster tutorial = new TutorialMaster();

        public bool isPlaying { get; private set; }

        /// <summary>The index of the tutorial playing or played last (-1 before any).</summary>
        public int tutorialIndex { get; private set; } = -1;

        /// <summary>Plays the tutorial of that index (the second argument, false at every call, changes nothing here).</summary>
        public void Start(int tutorialIndex, bool restart)
        {
            this.tutorialIndex = tutorialIndex;
            isPlaying = true;
            Debug.Log("Tutorial " + tutorialIndex + " started");
        }

        /// <summary>Ends the tutorial, as its last stage does in the scene.</summary>
        public void Stop()
        {
            isPlaying = false;
        }
    }
}
