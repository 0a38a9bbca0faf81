/*
 * Holds the layout and source settings of one report image and writes them as an RDLC Image
 * element through an XmlTextWriter. The constructor gives every written field a default: a 2in by
 * .1in auto-sized JPEG at 0in,0in with an external source. So writeElement can be called at once,
 * and callers adjust Value and the inch-based position and size properties before writing.
 */
using System;
using System.Collections;
using System.Xml;
using System.Globalization;

public class RDLCImage
{
    protected string m_Name;            //Required
    protected string m_DefaultName;      //Required     


    protected string m_Left;        //Required
    protected string m_Top;         //Required
    protected string m_ZIndex;      //Required  

    protected string m_Width;
    protected string m_Height;      //Required               

    protected string m_Sizing;
    protected string m_Source;
    protected string m_Value;
    protected string m_MIMEType;
    protected Hashtable m_Style;

    public RDLCImage()
    {
        m_Name = "image1";
        m_DefaultName = "image1";
        m_Left = "0in";
        m_Top = "0in";
        m_ZIndex = "0";

        m_Height = ".1in";
        m_Width = "2in";

        m_Source = "External";
        m_Value = "";

        m_Sizing = "AutoSize";
        m_MIMEType = "image/jpeg";

    }

    /// <summary>
    /// Writes the child elements in a fixed order: Sizing, Left, Top, ZIndex, Width, MIMEType,
    /// Height, Source, Value. Width is skipped only when it holds the empty string, so the default
    /// "2in" is written.
    /// </summary>
    public void writeElement(XmlTextWriter writer)
    {

        writer.WriteStartElement("Image");
            writer.WriteAttributeString("Name", "", m_Name);
            writer.WriteElementString("Sizing", m_Sizing);

            writer.WriteElementString("Left", m_Left);
            writer.WriteElementString("Top", m_Top);
            writer.WriteElementString("ZIndex", m_ZIndex);

            if (m_Width != "") //optional
            {
                writer.WriteElementString("Width", m_Width);
            }
            writer.WriteElementString("MIMEType", m_MIMEType);
            writer.WriteElementString("Height", m_Height);
            writer.WriteElementString("Source", m_Source);
            writer.WriteElementString("Value", m_Value);
        writer.WriteEndElement();//Image
    }

    /// <summary>
    /// Value is written unchanged as the image's Value element and starts out empty.
    /// </summary>
    public string Value
    {
        get { return m_Value; }
        set { m_Value = value; }
    }
    /// <summary>
    /// Left, Top, Width and Height store text with an "in" suffix. For example, setting Top to 0.25
    /// stores "0.25in", and the getter strips "in" and parses "0.25" back with the invariant
    /// culture.
    /// </summary>
    public double Left
    {
        get
        {
            return Convert.ToDouble(m_Left.Replace("in", ""), CultureInfo.InvariantCulture);
        }
        set
        {
            m_Left = Convert.ToString(value, CultureInfo.InvariantCulture);
            m_Left += "in";
        }
    }

    public double Top
    {
        get
        {
            return Convert.ToDouble(m_Top.Replace("in", ""), CultureInfo.InvariantCulture);
        }
        set
        {
            m_Top = Convert.ToString(value, CultureInfo.InvariantCulture);
            m_Top += "in";
        }
    }

    public double Width
    {
        get
        {
            return Convert.ToDouble(m_Width.Replace("in", ""), CultureInfo.InvariantCulture);
        }
        set
        {
            m_Width = Convert.ToString(value, CultureInfo.InvariantCulture);
            m_Width += "in";
        }
    }

    public double Height
    {
        get
        {
            return Convert.ToDouble(m_Height.Replace("in", ""), CultureInfo.InvariantCulture);
        }
        set
        {
            m_Height = Convert.ToString(value, CultureInfo.InvariantCulture);
            m_Height += "in";
        }
    }

}
