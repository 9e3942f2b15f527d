// Windows Forms tests share one display, one Display timer and the static input state: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
