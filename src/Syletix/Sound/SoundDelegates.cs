/*
 * Sound callbacks: one receives a time offset on completion, one takes nothing.
 */
namespace Syletix.Sound
{
    public delegate void CompleteSound(float _time_offset);

    public delegate void ProcessingSound();
}
