/*
 * Things a level can unlock or record, with None as the first value.
 */
using UnityEngine;

public enum UnlockEvent
{
    None,
    UnlockCheckPoint,
    UnlockRalph,
    UnlockTank,
    UnlockStory,
    UnlockHiddenLevel,
    TimeRecordLevel,
    TimeRecordCampaign
}
