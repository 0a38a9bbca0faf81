/*
 * Loads one named section of a text file into an ordered list of key/value pairs and writes the
 * list as an RDLC Style element. Callers set absfilepath, and optionally heading, then call init,
 * which runs processRDLCStyle to replace the list with that section's entries. getStyle and the
 * first writeRDLCStyle overload then read the list. The second writeRDLCStyle overload ignores the
 * list and writes a caller-supplied Hashtable instead, which is how RDLCTextBox uses it.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;


/// <summary>
/// Entry in the style list. elementType defaults to "value", and writeRDLCStyle skips entries whose
/// elementType is "element".
/// </summary>
public class MyKeyValuePair
{
    private string m_key;
    private Object m_value;

    private string m_elementtype = "value";
    public string elementType
    {
        get { return m_elementtype; }
        set { m_elementtype = value; }
    }
    public string key
    {
        get { return m_key; }
        set { m_key = value; }
    }
    public Object value
    {
        get { return m_value; }
        set { m_value = value; }
    }
    public MyKeyValuePair()
    { }
}

public class RDLCStyle
{
    private ArrayList m_style;
    String mydir;
    public string heading;
    public string absfilepath;

    public void addStyle(string key, string value)
    {
        MyKeyValuePair mkvp = new MyKeyValuePair();
        mkvp.key = key;
        mkvp.value = value;
        m_style.Add(mkvp);


    }
    /// <summary>
    /// Linear search with a case-sensitive key comparison: the first matching entry wins, and null
    /// is returned when none matches. The value is cast to string, which holds for entries added by
    /// addStyle or processRDLCStyle.
    /// </summary>
    public string getStyle(string key)
    {
        for (int i = 0; i < m_style.Count; i++)
        {
            MyKeyValuePair mkvp = (MyKeyValuePair)m_style[i];
            if (mkvp.key.Equals(key))
            {
                return (string)mkvp.value;
            }
        }
        return null;
    }

    public void writeRDLCStyle(XmlTextWriter writer)
    {

        writer.WriteStartElement("Style");

        for (int i = 0; i < m_style.Count; i++)
        {
            MyKeyValuePair mkvp = (MyKeyValuePair)m_style[i];

            if (!mkvp.elementType.Equals("element"))
            {
                // BorderStyle is nested as BorderStyle/Default instead of being written as a plain
                // element.
                if (mkvp.key.Equals("BorderStyle"))
                {
                    writer.WriteStartElement("BorderStyle");
                        writer.WriteElementString("Default", (string)mkvp.value);
                    writer.WriteEndElement();//BorderStyle
                }
                else
                {
                    writer.WriteElementString(mkvp.key, (string)mkvp.value);
                }
            }

        }

        writer.WriteEndElement();//Style
    }


    public void writeRDLCStyle(XmlTextWriter writer, Hashtable hsStyle)
    {

        writer.WriteStartElement("Style");

             // Elements follow the Hashtable's enumeration order, not insertion order, and each
             // value is written through ToString.
             foreach (String skey in hsStyle.Keys)
            {
                    writer.WriteElementString(skey, hsStyle[skey].ToString());
            }

        writer.WriteEndElement();//Style

    }


    /// <summary>
    /// Falls back to the "Default" section when no heading was set; the overload below replaces
    /// heading unconditionally.
    /// </summary>
    public void init()
    {
        if (heading == null)
        {
            heading = "Default";
        }
        processRDLCStyle();
    }

    public void init(String heading)
    {

        this.heading = heading;
        processRDLCStyle();
    }


    public void processRDLCStyle()
    {
        // Starting a new list drops any entries added earlier with addStyle.
        m_style = new ArrayList();

        FileStream inf = File.OpenRead(absfilepath);

        StreamReader br = new StreamReader(inf);

        ArrayList alist = new ArrayList();
        string line;
        string barac = "[" + heading + "]";
        // read lines from file and store it in ArrayList
        int flag = 0;


        // flag stays 0 until the line "[heading]" is seen, then is 1 while lines are collected,
        // and the next other bracketed line ends the scan. The header line itself is collected but
        // has no colon, so the parsing below drops it. If the section is absent, the list stays
        // empty.
        while ((line = br.ReadLine()) != null)
        {
            line = line.Trim(); //remove whitespaces at start and end of string
            if (line.Equals(barac))
            {
                flag = 1;
            }

            if (flag == 1)
            {
                if (line.StartsWith("[") && line.EndsWith("]") && line.Equals(barac) == false)
                {
                    flag = 2;
                    break;
                }
                else
                {

                    if (line.Equals("") == false)
                    {
                        alist.Add(line);
                    }
                }
            }

        }

        MyKeyValuePair mkp = null;
        for (int i = 0; i < alist.Count; i++)
        {
            string str = (string)alist[i];
            // A line splits at its first ':' into key and value, for example "Color: Red"; lines
            // without a colon are ignored.
            string[] tokens = str.Split(new char[] { ':' }, 2);


            if (tokens.Length == 2)
            {
                mkp = new MyKeyValuePair();
                mkp.key = tokens[0].Trim();
                mkp.value = tokens[1].Trim();
                m_style.Add(mkp);
            }



        }
        inf.Flush();
        inf.Close();
        inf = null;

        br.Close();
        br = null;
    }
    public RDLCStyle()
    {
        m_style = new ArrayList();
    }

    public ArrayList Style
    {
        get { return m_style; }

    }
}
