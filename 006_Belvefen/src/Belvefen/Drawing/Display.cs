namespace Belvefen.Drawing {
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Windows.Forms;
	using Timer = System.Windows.Forms.Timer;

	/// <summary>
	/// Drives animation from one Windows Forms timer. It runs only while Animated is true and at
	/// least one AcquireAnimation is not yet matched by ReleaseAnimation.
	/// </summary>
	public static class Display {
        //
        //	Static state that lies behind the properties.....
        //
        private static int updateLock;
        private static bool managedCodeOnly;	// Don't go to unmanaged dll.
        private static readonly List<Picture> updateList = new List<Picture>();
		private static readonly List<Picture> drawList = new List<Picture>();
		private static readonly List<IIdleListener> idleMouseProviders = new List<IIdleListener>();
		private static readonly List<IIdleListener> drawing = new List<IIdleListener>();
		private static readonly Timer timer = NewAnimationTimer();
        private static bool animated = true;
		private static bool updating = false;
        internal static readonly object SyncRoot = new object();

        /// <summary>
        /// Event that is raised before all animating controls (see AnimationInterval) are updated.
        /// This can be used to synchronously update time-dependent content with other animations.
        /// </summary>
        public static event EventHandler Updating;

        private static Timer NewAnimationTimer() {
            Timer t = new Timer();
            // Ticks every 10 ms by default; AnimationInterval changes this.
            t.Interval = 10;
            t.Tick += new EventHandler(TimerTick);
            return t;
        }

        /// <summary>
        /// Global flag that will disable any code that depends on an unmanaged dll.
        /// </summary>
        public static bool ManagedCodeOnly { get { return managedCodeOnly; } set { managedCodeOnly = value; } }

        /// <summary>
        /// Interval (in milliseconds) between animation updates.
        /// </summary>
        public static int AnimationInterval { get { return timer.Interval; } set { timer.Interval = value; } }

        /// <summary>
        /// If true, animation will continue.
        /// This flag will affect ALL controls in an application.
        /// </summary>
        /// <remarks>
        /// Animation will also be stopped if StopAnimation is called.
        /// </remarks>
        public static bool Animated { get { return animated; } set { if (animated == value) return; if (value) StartAnimation(); else StopAnimation(); } }
        /// <summary> Start default automatic animation </summary>
        public static void StartAnimation() { animated = true; CheckStart(); }
        /// <summary> Stop default automatic animation </summary>
        public static void StopAnimation() { animated = false; CheckStart(); }

        /// <summary>
        /// The count changes outside the lock. CheckStart then reads it under the lock and starts
        /// or stops the timer to match.
        /// </summary>
        internal static void AcquireAnimation() { Interlocked.Increment(ref updateLock); CheckStart(); }
        internal static void ReleaseAnimation() { Interlocked.Decrement(ref updateLock); CheckStart(); }

        private static void CheckStart() {
            lock (SyncRoot) {
                if (animated && updateLock > 0) {
                    timer.Start();
                } else {
                    timer.Stop();
                }
                // Runs each time no holder remains, even if animation was already stopped.
                if (updateLock == 0) {
                    FontCache.Clear2();
                }
            }
        }

        internal static void AddIdleMouseProvider(IIdleListener p) {
			Check.Operation(p != null, "Null provider argument in AddIdleMouseProvider.");
			if (Monitor.TryEnter(SyncRoot)) {
				try {
					if (idleMouseProviders.Contains(p))
						return;
					// The newest provider goes first, so CheckMouse calls providers in reverse
					// order of registration. A provider that is already listed keeps its place.
					idleMouseProviders.Insert(0, p);
				} finally {
					Monitor.Exit(SyncRoot);
				}
			}
		}
		internal static void RemoveIdleMouseProvider(IIdleListener p) {
			lock (SyncRoot)
				idleMouseProviders.Remove(p);
		}

        //
        //	Thread safety for the set and access of the update list.
        //
        internal static void AddDirtyPicture(Picture p) {
            Check.ArgumentNotNull(p, "p", "Cannot add null to update list.");
            // IsHidden marks a picture that is already on the update list. The unlocked check is
            // only a quick exit and is repeated under the lock, so a picture is listed at most
            // once.
            if (p.elementState.IsHidden()) return;
            lock (SyncRoot) {
                if (!p.elementState.IsHidden()) {
                    updateList.Add(p);
                    p.elementState.SetHidden(true);
                }
            }
        }
        internal static void RemoveDirtyPicture(Picture p) {
            if (!p.elementState.IsHidden()) return;
            lock (SyncRoot) {
                if (p.elementState.IsHidden()) {
                    updateList.Remove(p);
                    p.elementState.SetHidden(false);
                }
            }
        }

        //
        //	Static method to update all pictures on the update list.
        //
        private static void TimerTick(object sender, EventArgs e) {
			// Skips this tick rather than blocking the UI thread while another thread holds the
			// lock.
			if (!Monitor.TryEnter(SyncRoot))
				return;
            try {
				CheckMouse();
				// The lock is reentrant. A tick raised while Updating handlers or AnimationUpdate
				// pump messages therefore reaches here on the same thread, and this flag stops it
				// from updating again.
				if (updating)
                    return;
                try {
                    updating = true;
                    Picture.CheckHoverTimeout();
                    EventHandler updatingHandler = Updating;
                    if (updatingHandler != null)
                        updatingHandler(null, e);
                    if (updateList.Count == 0)
						return;
					// The list is copied and emptied before any picture updates, so pictures
					// queued during AnimationUpdate land on the list for the next tick.
					drawList.Clear();
					drawList.Capacity = Math.Max(updateList.Count, drawList.Capacity);
					for (int i = 0; i < updateList.Count; ++i)
						drawList.Add(updateList[i]);
					updateList.Clear();

                    for (int i = 0; i < drawList.Count; ++i) {
                        Picture p = drawList[i];
                        Check.Operation(p != null, "null Picture found in Display.Update.");
                        // All marks are cleared first. A picture that re-queues itself during its
                        // update is then not added a second time below.
                        p.elementState.SetHidden(false);
                    }
                    for (int i = 0; i < drawList.Count; ++i) {
                        Picture p = drawList[i];
                        // A picture stays queued for the next tick only if AnimationUpdate returns
                        // false, it has a control, and it was not already re-queued.
                        if(!p.AnimationUpdate() && !p.elementState.IsHidden() && p.Control != null) {
                            updateList.Add(p);
                            p.elementState.SetHidden(true);
                        }
                    }
                    drawList.Clear();
				} finally {
					updating = false;
				}
			} finally {
				Monitor.Exit(SyncRoot);
            }
        }
		//
		//	Check mouse on providers that need to let go.....
		//
		private static void CheckMouse() {
			// Each registration is served once, because providers are moved out before they are
			// called. A provider that needs another check must register again, and that lands in
			// the emptied list for the next tick.
			drawing.AddRange(idleMouseProviders);
			idleMouseProviders.Clear();
			while (drawing.Count > 0) {
				IIdleListener m = drawing[0];
				drawing.RemoveAt(0);
				Check.Operation(m != null, "null IIdleMouseProvider found in Display.CheckMouse.");
				m.CheckMouseIdle();
			}
		}
	}
}
