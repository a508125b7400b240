/*
 * Adds to the update record a small key-value store kept in two parallel arrays, where Keys[i]
 * pairs with Values[i].
 */
namespace Structure;

[Serializable]
public class UpdateInformation2b : UpdateInformation
{
    /// <summary>
    /// Both arrays are null until the first SetOption and after ClearOptions; SetOption always
    /// replaces them together.
    /// </summary>
    private string[]? Keys;
    private object[]? Values;

    /// <summary>
    /// Searches the keys one by one and returns null when the key is absent, so a missing key
    /// cannot be told apart from a stored null.
    /// </summary>
    public object? GetOption(string key)
    {
        if (Keys != null && Values != null)
        {
            for (int i = 0; i < Keys.Length; i++)
            {
                if (Keys[i] == key)
                {
                    return Values[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// An existing key gets its value overwritten in place. A new key grows both arrays by one,
    /// copying every pair, and is appended at the end.
    /// </summary>
    public void SetOption(string key, object value)
    {
        if (Keys != null && Values != null)
        {
            for (int i = 0; i < Keys.Length; i++)
            {
                if (Keys[i] == key)
                {
                    Values[i] = value;
                    return;
                }
            }
        }

        string[] newKeys;
        object[] newValues;
        if (Keys != null && Values != null)
        {
            newKeys = new string[Keys.Length + 1];
            newValues = new object[Values.Length + 1];

            Keys.CopyTo(newKeys, 0);
            Values.CopyTo(newValues, 0);
        }
        else
        {
            newKeys = new string[1];
            newValues = new object[1];
        }

        newKeys[^1] = key;
        newValues[^1] = value;

        Keys = newKeys;
        Values = newValues;
    }

    public void ClearOptions()
    {
        Keys = null;
        Values = null;
    }
}
