/// <summary>
/// Round-trips an object's state through a string, unlike ISerializable's parameterless Player
/// Preferences form.
/// </summary>
public interface INetSerializable
{
    string Serialize();
    void Deserialize(string value);
}
