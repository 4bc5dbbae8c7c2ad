// Stand-in for HardCodeLab Tutorial Master (namespace HardCodeLab.TutorialMaster): TutorialMaster.tutorial plays one
// tutorial at a time. The tutorials are scene content: the scene that holds them sets TutorialMaster.tutorial with each
// tutorial's stages, the events that each stage calls as it ends and those of the tutorial's end; the player steps from
// one stage to the next (Next).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace HardCodeLab.TutorialMaster
{
    public class TutorialMaster
    {
        public static TutorialMaster tutorial = new TutorialMaster();

        /// <summary>The tutorials, by index.</summary>
        public readonly List<Tutorial> tutorials = new List<Tutorial>();

        private int stage;

        public bool isPlaying { get; private set; }

        /// <summary>The index of the tutorial playing or played last (-1 before any).</summary>
        public int tutorialIndex { get; private set; } = -1;

        /// <summary>Plays the tutorial of that index from its first stage (the second argument, false at every call, changes nothing here).</summary>
        public void Start(int tutorialIndex, bool restart)
        {
            this.tutorialIndex = tutorialIndex;
            stage = 0;
            isPlaying = true;
            Debug.Log("Tutorial " + tutorialIndex + " started");
        }

        /// <summary>The player's step past the stage shown: its events run; after the last stage the tutorial ends and its end's events run.</summary>
        public void Next()
        {
            if (!isPlaying)
                return;
            Tutorial played = tutorials[tutorialIndex];
            played.stages[stage++].Invoke();
            if (stage < played.stages.Count)
                return;
            isPlaying = false;
            Debug.Log("Tutorial " + tutorialIndex + " ended");
            played.end.Invoke();
        }
    }

    /// <summary>A tutorial: the events that each of its stages calls as it ends, and those of its end.</summary>
    public class Tutorial
    {
        public readonly List<UnityEvent> stages = new List<UnityEvent>();
        public readonly UnityEvent end = new UnityEvent();
    }
}
