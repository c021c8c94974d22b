/**
 * An interface for a class who can write out its state to Player Preferences, as well
 * as deserialize it.
 */
public interface ISerializable
{
    /// <summary>
    /// Neither method takes or returns a value; unlike INetSerializable, state is written and read
    /// in place.
    /// </summary>
    void Serialize();
    void Deserialize();
}
