/*
 * Describes one report text box and writes it as an RDLC Textbox element. Position and size are
 * kept as inch strings, and Value holds either literal text or a field expression built by
 * FieldName. Style comes either from the text box's own Hashtable or from an RDLCStyle list passed
 * in by the caller. The defaults give a 2in-high box at 0in,0in that can grow and shrink, with no
 * width and an empty value.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;

public class RDLCTextBox
{
    protected string m_Name;            //Required
    protected string m_DefaultName;      //Required     


    protected string m_Left;        //Required
    protected string m_Top;         //Required
    protected string m_ZIndex;      //Required  

    protected string m_Width;       
    protected string m_Height;      //Required               
    protected bool m_CanGrow;       //optional
    protected string m_Source;      //optional

    protected string m_Value;       //optional
    protected Hashtable m_Style;    //optional
    protected bool m_CanShrink;     //optional

    /// <summary>
    /// m_Width is left null here, so Width has no default, and its getter needs a value to be set
    /// first.
    /// </summary>
    public RDLCTextBox()
    {
        m_Name = "TextBox1";
        m_DefaultName = "TextBox1";
        m_Left = "0in";
        m_Top = "0in";
        m_ZIndex = "0";

        m_Height = "2in";
        m_CanGrow = true;
        m_CanShrink = true;

        m_Source = "External";
        m_Value = "";
    }

    /// <summary>
    /// Writes Width only when it has been set; the text box has no default width.
    /// </summary>
    public void writeElement(XmlTextWriter writer)
    {

        writer.WriteStartElement("Textbox");
            writer.WriteAttributeString("Name","", m_Name);

            writer.WriteElementString("Left",m_Left);
            writer.WriteElementString("Top",m_Top);
            writer.WriteElementString("rd:DefaultName",m_DefaultName);
            writer.WriteElementString("ZIndex",m_ZIndex);

            if (!string.IsNullOrEmpty(m_Width)) //optional
            {
                writer.WriteElementString("Width",m_Width);
            }

            // bool.ToString gives "True" or "False", which is lowered to "true" or "false" for the
            // XML.
            writer.WriteElementString("CanGrow", m_CanGrow.ToString().ToLower());
            writer.WriteElementString("CanShrink", m_CanShrink.ToString().ToLower());

            writer.WriteElementString("Height",m_Height);
            writer.WriteElementString("Value",m_Value);
            if (m_Style != null)
            {
                // A fresh RDLCStyle is enough here because the Hashtable overload does not read
                // the style list.
                new RDLCStyle().writeRDLCStyle(writer, m_Style);
            }
        writer.WriteEndElement();//Textbox
    }

    /// <summary>
    /// Unlike the overload above, this one writes Width unconditionally. For style, the text box's
    /// own Hashtable wins; otherwise the list in rdlcStyle is written, and with neither, no Style
    /// element is emitted. rdlcStyle is dereferenced whenever Style is set, so it must then be
    /// non-null.
    /// </summary>
    public void writeElement(XmlTextWriter writer, RDLCStyle rdlcStyle)
    {

        writer.WriteStartElement("Textbox");
            writer.WriteAttributeString("Name", "", m_Name);

            writer.WriteElementString("Left", m_Left);
            writer.WriteElementString("Top", m_Top);
            writer.WriteElementString("rd:DefaultName", m_DefaultName);
            writer.WriteElementString("ZIndex", m_ZIndex);

            writer.WriteElementString("Width", m_Width);
            

            writer.WriteElementString("CanGrow", m_CanGrow.ToString().ToLower());
            writer.WriteElementString("CanShrink", m_CanShrink.ToString().ToLower());

            writer.WriteElementString("Height", m_Height);
            writer.WriteElementString("Value", m_Value);

            if (m_Style != null)
            {
                rdlcStyle.writeRDLCStyle(writer, m_Style);
            }
           else if(rdlcStyle != null)
           {
              rdlcStyle.writeRDLCStyle(writer);
           }
        writer.WriteEndElement();//Textbox
    }


    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }

    public string DefaultName
    {
        get { return m_DefaultName; }
        set { m_DefaultName = value; }
    }

    /// <summary>
    /// The setter stores the number with an "in" suffix, for example 1.5 becomes "1.5in"; the
    /// getter removes the suffix again. Both use the invariant culture's number format.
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

    /// <summary>
    /// Top, Width and Height follow the same inch-suffix scheme as Left.
    /// </summary>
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


    public bool CanGrow
    {
        get { return m_CanGrow; }
        set { m_CanGrow = value; }
    }



    public bool CanShrink
    {
        get { return m_CanShrink; }
        set { m_CanShrink = value; }
    }

    public string Source
    {
        get { return m_Source; }
        set { m_Source = value; }
    }

    public string Value
    {
        get { return m_Value; }
        set { m_Value = value; }
    }

    /// <summary>
    /// The setter wraps a field name in a field expression, so "Amount" becomes
    /// "=Fields!Amount.Value". The getter splits Value at '.' and '!' and returns the second piece:
    /// that expression gives "=Fields", "Amount" and "Value", and the getter returns "Amount". A
    /// Value without either character yields a single piece, so the index 1 lookup throws.
    /// </summary>
    public string FieldName
    {
        get
        {
            char[] delimitedChars = { '.', '!' };
            string[] splittedText = m_Value.Split(delimitedChars);
            return splittedText[1];
        }
        set
        {
            m_Value = "=Fields!" + value + ".Value";
        }
    }



    /// <summary>
    /// When set, this Hashtable replaces any RDLCStyle list in both writeElement overloads. Null
    /// leaves styling to the list, or omits it.
    /// </summary>
    public Hashtable Style
    {
        get { return m_Style; }
        set { m_Style = value; }
    }

}
