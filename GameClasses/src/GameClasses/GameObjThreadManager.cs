namespace GameClasses
{
    /// <summary>
    /// Each instance of this can be created simultaneously in different threads and then allowed to run.
    /// </summary>
    public class GameObjThreadManager
    {
        int processorIndex = 1;
        int threadArrayIndex = 0;
        GameObj startLayer = null;
        public GameObj StartLayer
        {
            set { startLayer = value; }
        }

        GameObj endLayer = null;
        public GameObj EndLayer
        {
            set { endLayer = value; }
        }

        Level currentLevel = null;
        public Level CurrentLevel
        {
            set { currentLevel = value; }
        }

        FrameTime frameTime = null;
        public FrameTime FrameTimeAccess
        {
            set { frameTime = value; }
        }

        System.Threading.Thread thread = null;

        public System.Threading.Thread ThreadAccess
        {
			get { return thread; }
        }

        public GameObjThreadManager()
        {
        }

		public void AllocateUpdateThread(int newThreadArrayIndex, int newProcessorIndex)
		{
			// Only the first call starts a thread; later calls are ignored.
			if (thread == null)
			{
				processorIndex = newProcessorIndex;
				threadArrayIndex = newThreadArrayIndex;
				thread = new System.Threading.Thread(Run);

                thread.Start();
			}
		}

        public void AbortThread()
        {
            thread.Abort();
        }

        public void Run()
		{
			int[] intNum = { processorIndex };

			// Each frame runs a two-phase barrier. The thread counts itself ready and waits for
			// beginUpdates, runs its update range, then counts itself ready and waits for
			// beginWhatever. Exit is checked after each wait so a release during shutdown ends the
			// thread.
			while (!LowGame.programExiting)
			{
				System.Threading.Interlocked.Increment(ref currentLevel.readyToUpdate);

				currentLevel.beginUpdates.WaitOne();

				if (LowGame.programExiting) return;

				if (startLayer != null)
				{
					RecursiveGameUpdate(startLayer);
				}

				System.Threading.Interlocked.Increment(ref currentLevel.readyToWhatever);

				currentLevel.beginWhatever.WaitOne();

				if (LowGame.programExiting) return;

			}
		}

		/// <summary>
		/// Walks the sibling chain from startLayer up to, but not including, endLayer. PostUpdate
		/// runs before the children. Children are visited only when GameUpdateWrap returns true.
		/// Recursion depth grows with the number of siblings.
		/// </summary>
		public void RecursiveGameUpdate(GameObj gameObj)
		{
			if (!gameObj.Deleted && !gameObj.UpdateDead)
			{
				// This could get out of sync, since there may be many of these objects updating in unison,
				// and each of them add their children to the update list.
				if (gameObj.UpdatedThisFrame)
				{
					gameObj.UpdatedThisFrame = true;
				}

				if (!gameObj.UpdatedThisFrame)
				{
					if (gameObj.GameUpdateWrap(frameTime, threadArrayIndex))
					{
						// Update all the children and their children as well, etc. in this branch in the hierarchy and return here when done.
						gameObj.PostUpdate(frameTime);
						if (gameObj.StartChild != null)
						{
							RecursiveGameUpdate(gameObj.StartChild);
						}
					}

				}
			}

			if (gameObj.Next != null)
			{
				GameObj next = gameObj.Next;
				// endLayer starts the range of another manager, so the walk stops before it.
				if (next == endLayer) return;

				RecursiveGameUpdate(gameObj.Next);
			}
		}
    }
}
