/*
 * Lists the states a patch creator run can report to listeners.
 */
namespace Evnonex.WiX.PatchCreator.Controls
{
    public enum CreatorStatus { Idle, CreatingPatch, Error, Finished, Aborted };
}
