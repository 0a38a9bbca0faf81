/*
 * Renders a ReportViewer's local report to PDF or Excel and streams the bytes straight into the
 * current HTTP response. A device-info XML string sets the page size and half-inch margins for the
 * PDF path, while the Excel path renders with null device info. Failures are caught and logged
 * through LogWriter instead of being reported back to the caller.
 */
using System;
using System.Web;
using Microsoft.Reporting.WebForms;
using System.Text;

public class ReportPrintHelper
{
    public ReportPrintHelper()
    {}

    public void ExportReport(ref ReportViewer oViewer, EXPORT_TYPE ExportType, HttpContext oContext,
                                bool bDownloadAttachment, string ReportWidth)
    {
        try
        {
            string[] streamids;
            Warning[] warnings;
            string mimeType;
            string encoding;
            string filenameExtension;
            byte[] bytes = null;


            //PHYSICAL WIDTH OF A4 IS 8.3inch
            //PHYSICAL HEIGHT OF A4 IS 11.7inch


            // Setup the report viewer object and get the array of bytes
            StringBuilder strDeviceInfo = new StringBuilder();
            strDeviceInfo.Append("<DeviceInfo>");
            strDeviceInfo.Append("<OutputFormat>EMF</OutputFormat>");
            // ReportWidth is inserted as given with "in" appended, so the caller passes a bare
            // number such as "11.69". The page height is fixed at 8.27in.
            strDeviceInfo.Append(string.Format("<PageWidth>{0}in</PageWidth>", ReportWidth));
            strDeviceInfo.Append(string.Format("<PageHeight>{0}in</PageHeight>", 8.27f));

            strDeviceInfo.Append(string.Format("<MarginTop>{0}in</MarginTop>", 0.5f));
            strDeviceInfo.Append(string.Format("<MarginLeft>{0}in</MarginLeft>", 0.5f));
            strDeviceInfo.Append(string.Format("<MarginRight>{0}in</MarginRight>", 0.5f));
            strDeviceInfo.Append(string.Format("<MarginBottom>{0}in</MarginBottom>", 0.5f));

            strDeviceInfo.Append("</DeviceInfo>");

            String deviceInfo = strDeviceInfo.ToString();


            // Only the PDF and XLS export types produce output; any other value leaves the
            // response untouched.
            if (ExportType == EXPORT_TYPE.TYPE_PDF) //PDF
            {
                bytes = oViewer.LocalReport.Render("PDF", deviceInfo, out mimeType, out encoding,
                                                    out filenameExtension, out streamids, out warnings);
                // Clearing first discards any output already buffered, so only the rendered file
                // reaches the client; Response.End then stops further page output.
                oContext.Response.Clear();
                oContext.Response.ContentType = "application/pdf";
                // Without this header the response carries only its content type; with it, the
                // file is offered under the name report.pdf.
                if (bDownloadAttachment == true)
                {
                    oContext.Response.AddHeader("Content-disposition", "attachement;filename=report.pdf");
                }

                oContext.Response.BinaryWrite(bytes);
                oContext.Response.End();
            }
            else if (ExportType == EXPORT_TYPE.TYPE_XLS) // Excel
            {
                // The PDF device info is not passed on for Excel, so the renderer uses its own
                // defaults.
                deviceInfo = null;

                bytes = oViewer.LocalReport.Render("Excel", deviceInfo, out mimeType, out encoding,
                                                    out filenameExtension, out streamids, out warnings);
                oContext.Response.Clear();
                oContext.Response.ContentType = "application/Excel";
                if (bDownloadAttachment == true)
                {
                    oContext.Response.AddHeader("Content-disposition", "attachement;filename=report.xls");
                }
                oContext.Response.BinaryWrite(bytes);
                oContext.Response.End();
            }
        }
        catch (Exception ex)
        {
            // log the exception
            LogWriter.WriteLog("ExportReport : Error : " + ex.Message);
        }

    }



}
