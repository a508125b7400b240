using System;

namespace Structure
{
  /// <summary>
  /// Datencontainer mit Klassenstruktur für ein Spektrum
  /// </summary>
  [Serializable()]
  public class Spectrum
  {
    #region Constructors

    public Spectrum() { }

    public Spectrum(int id, string label, string content)
    {
      this.ID = id;
      m_Label = label;
      m_Content = content;
    }

    public Spectrum(int id, string label, string content, int type)
    {
      this.ID = id;
      m_Label = label;
      m_Content = content;
      this.Type = type;
    }

    #endregion

    #region Public functions

    /// <summary>
    /// Erstellt für das Spektrum einen Hashwert anhand von ID, Label und Content
    /// zur Identifizierung von veränderten Spektren
    /// </summary>
    /// <returns>Hashwert über ID, Label und Content</returns>
    public string CreateHash()
    {
      // The hash covers ID, Label and Content but not Type, so a change of Type alone keeps the
      // same hash. Null label or content concatenates as empty text.
      return Dial.Security.Cryptography.MD5Hash.ComputeHash(ID.ToString() + m_Label + m_Content);
    }

    #endregion

    #region Properties

    private string m_Label;
    public string Label
    {
      get { return m_Label; }
      set { m_Label = value; }
    }

    private string m_Content;
    public string Content
    {
      get { return m_Content; }
      set { m_Content = value; }
    }

    public int Type { get; set; }

    /// <summary>
    /// ID starts at -1 when the parameterless constructor is used.
    /// </summary>
    private int m_ID = -1;
    public int ID
    {
      get { return m_ID; }
      set { m_ID = value; }
    }


    #endregion
  }
}
