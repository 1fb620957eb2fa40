using UnityEngine;

namespace SELVARIA
{
    /// <summary>
    /// Held by the Game scene on its object named GameMain; the run itself is the scene's.
    /// </summary>
    public class GameMain : MonoBehaviour
    {
        public GameManager manager { get; private set; }

        private void Awake()
        {
            manager = new GameManager();
        }
    }

    /// <summary>
    /// The run's manager: while paused the game's time stands still.
    /// </summary>
    public class GameManager
    {
        private bool _paused;

        public bool paused
        {
            get { return _paused; }
            set
            {
                _paused = value;
                Time.timeScale = value ? 0f : 1f;
            }
        }

        /// <summary>
        /// Ends the run with time running again.
        /// </summary>
        public void CleanUp()
        {
            paused = false;
        }
    }
}
