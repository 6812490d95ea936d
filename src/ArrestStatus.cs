/// <summary>
/// The value PlayerStore.wantedStatus holds for a wanted poster: a poster with no entry (or Wanted)
/// is still open, Captured (1) means the wanted client was arrested or neutralized and the poster
/// is closed (see PlayerStore's CloseWantedPoster).
/// </summary>
public enum ArrestStatus
{
    Wanted = 0,
    Captured = 1,
}
