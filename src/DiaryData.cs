/*
 * Holds one activity together with its list of activity records.
 */
using System.Collections.Generic;

public class DiaryData
{
    public Activity activity;
    public List<ActivityRecord> records;
}
