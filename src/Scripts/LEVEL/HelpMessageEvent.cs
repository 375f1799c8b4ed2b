// Indexes into PlayerManager.helpSeen
public enum HelpMessageEvent {
    LOCKED = 0,
    BONUS = 1,
    GIFT = 2,
    UNLOCK = 3,
    NO_DEATHS = 4
}
