/*
 * Writes a report definition for a single matrix with one row grouping and one column grouping,
 * using the XML writer and helpers inherited from MyRDLC. buildMatrixRDLC opens the database
 * connection, runs GenerateMatrixRdlc and closes m_connection whether or not generation throws.
 * GenerateMatrixRdlc depends on call order: init and writeInitRDLC come first, every start element
 * is closed in nesting order, and writeEndRDLC finishes the document.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Security;

using Infragistics.WebUI.UltraWebGrid;
using Infragistics.WebUI.UltraWebChart;
using Microsoft.Reporting.WebForms;

public class MatrixRDLC : MyRDLC
{
	public MatrixRDLC()
    {

	}

    public void GenerateMatrixRdlc(string absFilePath)
    {
        init();
        writeInitRDLC(absFilePath);

        writeDataSource("DataSource1");
        writer.WriteElementString("BottomMargin", "1in");
        writer.WriteElementString("RightMargin", "1in");
        writer.WriteElementString("rd:DrawGrid", "true");
        writer.WriteElementString("InteractiveWidth", "8.5in");
        writer.WriteElementString("rd:SnapToGrid", "true");
        writer.WriteStartElement("Body");
        writer.WriteStartElement("ReportItems");

        // Matrix stays open across the grouping, corner and row helpers, and the two end calls
        // after writeMatrixRow close Matrix and then ReportItems, so each helper must leave its
        // own elements closed.
        writer.WriteStartElement("Matrix");
        writer.WriteAttributeString("Name", null, "matrix1");
        writer.WriteStartElement("MatrixColumns");
        writer.WriteStartElement("MatrixColumn");
        writer.WriteElementString("Width", "2.1875in");
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteElementString("Left", "0.5in");
        writeRowGroupings();
        writeCoumnGroupings();
        writer.WriteElementString("Top", "0.375in");
        writer.WriteElementString("Width", "4.375in");
        writeCorner("textbox1", "", 3);
        writer.WriteElementString("Height", "1in");
        writeMatrixRow("textbox4", "=Fields!attrib_id.Value");
        writer.WriteEndElement();
        writer.WriteEndElement();

        writer.WriteElementString("Height", "1in");
        // Closes Body, which stays open from ReportItems to here so that the Height just above
        // belongs to Body.
        writer.WriteEndElement();

        writer.WriteElementString("rd:ReportID", m_reportid);
        // Replaces m_fields with only the row and column grouping field names just before
        // writeDataset.
        m_fields = new System.Collections.ArrayList(new string[] { rowGroupingField, columnGroupingField });
        writeDataset(null);
        writer.WriteElementString("LeftMargin", "1in");
        writer.WriteElementString("Width", "6.5in");
        writer.WriteElementString("InteractiveHeight", "11in");

        writer.WriteElementString("Language", "en-US");
        writer.WriteElementString("TopMargin", "1in");
        writeEndRDLC();
    }

    public void buildMatrixRDLC(string absFilePath)
    {
        try
        {
            // open database connection
            OpenConnection();

            GenerateMatrixRdlc(absFilePath);
        }
        catch (Exception)
        {
            // A bare throw keeps the original stack trace, and the finally block still runs before
            // the exception leaves the method.
            throw;
        }
        finally
        {
            // close database connection
            m_connection.Close();
        }
    }
}
