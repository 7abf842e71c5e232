/* Stands in for AutoCAD's accore.dll status-bar progress meter: no status bar here, so the calls show nothing and succeed. */

/* The meter is shown with a label over the range minPos..maxPos; 0 is success. */
int acedSetStatusBarProgressMeter(const void *label, int minPos, int maxPos)
{
    (void)label; (void)minPos; (void)maxPos;
    return 0;
}

/* The meter moves to pos; 0 is success. */
int acedSetStatusBarProgressMeterPos(int pos)
{
    (void)pos;
    return 0;
}

/* The status bar is given back its usual content. */
int acedRestoreStatusBar(void)
{
    return 0;
}
