// Indexes into PlayerManager.skinDetails[id]
public enum CharacterInfo {
    NAME = 0,
    RANK = 1
}
