/*
 * Builds the extra panels shown around a page as nested HtmlTable controls: a Related Information
 * link list, a Next Step list, grids of related records and an expanded notes view. The
 * constructor that takes a DataSet adds the page's lookup tables to it through
 * GetTablesRelatedToPageSetID and keeps it in a field. addtablerow, loadrelatedinfo and
 * loadpagesteps read that field later, so that constructor must run before them. The
 * related-record and notes methods take their own inputs and query the database directly. Links
 * appear only for objects the session role may read. Many methods catch exceptions, log them and
 * return an empty or partial section; the related-records path has no such handler.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data.SqlClient;
using System.Globalization;

/// <summary>
/// Class to handle additional page information(Related Info and PageSteps)
/// </summary>
public class AdditionalPageInfo
{
    /// <summary>
    /// Holds the page description tables passed to the constructor plus the lookup tables added by
    /// GetTablesRelatedToPageSetID. loadrelatedinfo and loadpagesteps read it. After the
    /// parameterless constructor it stays an empty DataSet, so both of those methods find no "Page"
    /// table, log the error and return false.
    /// </summary>
    DataSet dsobjects = new DataSet();
    string PageSetIDMaster = "";
	public AdditionalPageInfo()
    {	
	}
    public AdditionalPageInfo(string pageset_id, DataSet ds)
    {
        try
        {
            // The returned DataSet is the same instance passed in as ds, with tables added, so the
            // caller's DataSet changes as well. If loading throws, the error is logged and the
            // field keeps its fresh empty DataSet.
            dsobjects = GetTablesRelatedToPageSetID(pageset_id, ds);

        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error AdditionalPageInfo " + ex.Message);
        }

    }
    /// <summary>
    /// Method to get Related Info Tables.
    /// </summary>
    /// <param name="pageset_id"></param>
    /// <param name="dsobjects"></param>
    /// <returns></returns>
    public DataSet GetTablesRelatedToPageSetID(string pageset_id, DataSet dsobjects)
    {
        // Builds a comma list of the page's bound-control ids, then adds up to five lookup tables
        // to the given DataSet: PageSetInfo (only when the list is not empty), sy_acr_mem,
        // DetailofMaster, MasterofDetail and PageSteps. Each query has its own try, so a failed
        // query only leaves its own table out. Later readers check for a null table before use,
        // except loadpagesteps, where a missing PageSteps table ends in that method's catch.
        StringBuilder sb = new StringBuilder();
        HDDatabase hd = new HDDatabase();
        string bind_ids = "";
        try
        {
           
            try
            {
                
                

                // The page's controls are looked up in a table whose name is the af_row_id of the
                // first Page row, and only rows with a nonzero control_bind_id count. For ids 5
                // and 9 the builder holds "5,9," and Substring drops the final comma, giving
                // "5,9". If that table is absent, the name lookup yields null and Select throws,
                // which sends control to the PageCtrl fallback below.
                if (dsobjects.Tables[dsobjects.Tables["Page"].Rows[0]["af_row_id"].ToString()].Select("control_bind_id <> 0").Length > 0)
                {
                    foreach (DataRow dr in dsobjects.Tables[dsobjects.Tables["Page"].Rows[0]["af_row_id"].ToString()].Select("control_bind_id <> 0"))
                    {
                        sb.Append(dr["control_bind_id"] + ",");
                    }
                    bind_ids = sb.ToString().Substring(0, sb.Length - 1);
                }
            }
            catch
            {
                // Collects the same ids from the PageCtrl table instead. An exception here is
                // outside the inner handlers, so it reaches the outer catch and the DataSet comes
                // back without any lookup tables.
                if (dsobjects.Tables["PageCtrl"].Select("control_bind_id <> 0").Length > 0)
                {
                    foreach (DataRow dr in dsobjects.Tables["PageCtrl"].Select("control_bind_id <> 0"))
                    {
                        sb.Append(dr["control_bind_id"] + ",");
                    }
                    bind_ids = sb.ToString().Substring(0, sb.Length - 1);
                }
            }
            //Get all the PageSets for the bind_ids used in this pageset
            if (bind_ids != "") {
                
                try
                {
                    // Finds pagesets whose pages use a table bound by any collected id, limited to
                    // active menu entries. B.pageset_id is returned as pageset_id for the link's
                    // pgs_id, A.pageset_id is kept as pagesetaf_row_id, and the pageset name is
                    // labelled page_name for display. With no bound controls this query is skipped
                    // and the table never exists, which loadrelatedinfo treats as having no bind
                    // pages.
                    string sqlpagesetbindid = "select A.pageset_id as pagesetaf_row_id, B.pageset_id as pageset_id," +
                                                "D.page_icon,A.page_id,B.pageset_name as page_name,A.object_id,C.menu_id " +
                                               "from sy_pgs_mem A,sy_pgs B, sy_mnu C, sy_pg D where A.page_id = D.page_id " +
                                                "and  A.pageset_id=B.af_row_id and " +
                                                " B.pageset_id = C.pageset_id and A.page_id in (select page_id from sy_pg where page_table_name in" +
                                                " (select distinct(bind_table) from sy_bnd where bind_id in (" + bind_ids + "))) and C.is_active = 'True'";
                    // Copy gives a table owned by no DataSet, because Add throws for a table that
                    // already belongs to one. Add also throws on a name already present, so
                    // running this method twice on the same DataSet logs an error for each table
                    // and keeps the first set.
                    dsobjects.Tables.Add(hd.GetDataTable(sqlpagesetbindid, "PageSetInfo").Copy());
                }
                catch (Exception ex)
                {
                    LogWriter.WriteLog("Error getting pagesetinfo for binds: " + ex.Message);
                }
            }
            //Get all related rights information
            try
            {
                // Loads the members of one fixed sy_acr row ordered by mem_seq. loadrelatedinfo
                // walks these rows in this order, so the ordering decides the order of the Related
                // Information links.
                string selrelatedinfo = "select B.* from sy_acr_mem B, sy_acr A where A.af_row_id = B.acr_id and A.acr_id = '36' order by acr_id,mem_seq";
                dsobjects.Tables.Add(hd.GetDataTable(selrelatedinfo, "sy_acr_mem").Copy());
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error getting from acr mem: " + ex.Message);
            }
            //Get page set id for the objects which are detail in this Master page
            try
            {
                // Finds pagesets for objects listed as details of this page's object in
                // sy_obj_mas_detail. The master side is matched against the Page row's object_id,
                // and the detail side is an sy_obj af_row_id. Quotes in the id are doubled so the
                // value stays inside its SQL string literal.
                string sqldetailpagesets = "select A.pageset_id as pagesetaf_row_id,C.pageset_id as Pageset_id, A.page_id,A.page_name,A.object_id,D.menu_id " +
                                            " from sy_pgs_mem A, sy_obj B, sy_pgs C, sy_mnu D where A.object_id = B.object_id and A.pageset_id = C.af_row_id" + 
                                            " and C.pageset_id=D.pageset_id" +
                                            " and B.af_row_id in (select object_id from sy_obj_mas_detail where master_obj = '" + dsobjects.Tables["page"].Rows[0]["object_id"].ToString().Replace("'", "''") + "')";
                dsobjects.Tables.Add(hd.GetDataTable(sqldetailpagesets, "DetailofMaster").Copy());
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error Getting Detail tables for master: " + ex.Message);
            }
            //Get page set id for the objects which are master for this Detail page
            try
            {
                // Does the reverse lookup. The page's object_id is first turned into its sy_obj
                // af_row_id, the detail entries for that row give master object ids, and the
                // pagesets of pages built on those objects are returned. The "=" before the inner
                // select needs that select to yield at most one row; otherwise the database
                // rejects the query and only this table is skipped.
                string sqldetailpagesets = "select A.pageset_id as pagesetaf_row_id,C.pageset_id as Pageset_id, A.page_id,A.page_name,A.object_id,D.menu_id " +
                                            " from sy_pgs_mem A, sy_obj B, sy_pgs C, sy_mnu D where A.object_id = B.object_id and A.pageset_id = C.af_row_id" + 
                                            " and C.pageset_id=D.pageset_id" +
                                            " and B.object_id in (select master_obj from sy_obj_mas_detail where object_id = (select af_row_id from sy_obj where object_id = '" + dsobjects.Tables["Page"].Rows[0]["object_id"].ToString().Replace("'", "''") + "'))";
                dsobjects.Tables.Add(hd.GetDataTable(sqldetailpagesets, "MasterofDetail").Copy());
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error Getting Master tables for Detail: " + ex.Message);
            }
            //Get the page steps for the page
            try
            {
                // Page steps are keyed by the Page row's af_row_id and ordered by seq, which is
                // the order loadpagesteps renders them in.
                string sqlpagesteps = "select * from sy_pg_steps where page_id ='" + dsobjects.Tables["Page"].Rows[0]["af_row_id"].ToString().Replace("'", "''") + "' order by seq";
                dsobjects.Tables.Add(hd.GetDataTable(sqlpagesteps, "PageSteps").Copy());
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("Error Getting Pages: " + ex.Message);
            }

            return dsobjects;
        }
        catch (Exception ex)
        {
            // Reached when an unguarded step throws, such as the PageCtrl fallback. In that case
            // none of the lookup tables has been added yet.
            LogWriter.WriteLog("Error Getrelatedtables " + ex.Message);
            return dsobjects;
        }
        finally
        {
            hd = null;
            sb = null;
        }
    }
    /// <summary>
    /// Method to add related Information and PageSteps rows into the target HmlTable
    /// </summary>
    /// <param name="table1"></param>
    /// <param name="tablecellname"></param>
    /// <param name="pagesetid"></param>
    /// <param name="type"></param>
    /// <param name="pagetype"></param>
    public void addtablerow(ref HtmlTable table1, string tablecellname, string pagesetid, int type, int pagetype, bool inPageHeader)
    {
        // type 1 renders the Next Step list and type 2 the Related Information list into a new
        // cell named tablecellname; any other type adds nothing. When the loader reports content,
        // the content row and a 10pt spacer row are appended to table1, so a section without
        // content leaves table1 unchanged. pagetype is handed to loadrelatedinfo, where the value
        // 1 hides the bind-page links.
        HtmlTableRow mytablerow = new HtmlTableRow();
        HtmlTableCell mytablecell = new HtmlTableCell();

        try
        {
            mytablecell.ID = tablecellname;
            if (type == 1)  //pagesteps       
            {
                if (loadpagesteps(pagesetid, ref mytablecell, inPageHeader))
                {
                    mytablerow.Controls.Add(mytablecell);
                    table1.Controls.Add(mytablerow);
                    // The spacer gets its own new row and empty cell, 10pt high, placed directly
                    // after the content row.
                    mytablerow = new HtmlTableRow();
                    mytablecell = new HtmlTableCell();
                    mytablerow.Height = "10pt";
                    mytablerow.Controls.Add(mytablecell);
                    table1.Controls.Add(mytablerow);
                }
            }
            else if (type == 2) //related information
            {
                if (loadrelatedinfo(ref mytablecell, pagetype, inPageHeader))
                {
                    mytablerow.Controls.Add(mytablecell);
                    table1.Controls.Add(mytablerow);
                    mytablerow = new HtmlTableRow();
                    mytablecell = new HtmlTableCell();
                    mytablerow.Height = "10pt";
                    mytablerow.Controls.Add(mytablecell);
                    table1.Controls.Add(mytablerow);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error addtablerow :" + ex.Message);
        }
        finally
        {
            mytablerow = null;
            mytablecell = null;
        }

    }
    /// <summary>
    /// Method to check for the rights with object id
    /// </summary>
    /// <param name="objectid"></param>
    /// <returns></returns>
    private bool checkforrightswithobjectid(string objectid)
    {
        // Returns true only when the session has a roleid and the sy_obj_acc read value for that
        // role and object reads "true" in any letter case. No role in the session, no matching
        // row, any other value or a query error all give false. Each candidate link calls this
        // once, so a list of n candidates makes n database queries.
        HDDatabase hd = new HDDatabase();
        bool hasrights = false;
        try
        {
            if (System.Web.HttpContext.Current.Session["roleid"] != null)
            {
                string hasread = hd.GetColumnValue("select [read] from sy_obj_acc where role_id = '" +
                    System.Web.HttpContext.Current.Session["roleid"].ToString().Replace("'", "''") + "' and object_id = '" + objectid.Replace("'", "''") + "'");
                if (hasread != "" && hasread.ToLower() == "true")
                {
                    hasrights = true;
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error checkrights :" + ex.Message);
        }
        finally {
            hd = null;
        }
        return hasrights;
    }
    /// <summary>
    /// Method to load empty row into target HtmlTable
    /// </summary>
    /// <param name="mytable"></param>
    private void loadAdditionalRow(ref HtmlTable mytable)
    {
        // Appends a 5pt Grid_Row1 spacer row holding a cell two columns wide and a narrow second
        // cell. The section builders call it after the title row and again after the last entry,
        // so every list is padded above and below.
        HtmlTableRow mytablerow = new HtmlTableRow();
        HtmlTableCell mytablecell = new HtmlTableCell();
        mytablecell.NoWrap = true;

        try
        {
            mytablerow.Style.Value = "HEIGHT: 5pt";
            mytablecell.ColSpan = 2;
            mytablecell.Width = "100%";
            mytablerow.Controls.Add(mytablecell);
            mytablecell = new HtmlTableCell();
            mytablecell.NoWrap = true;
            mytablerow.Controls.Add(mytablecell);
            mytablerow.Attributes.Add("class", "Grid_Row1");
            mytable.Controls.Add(mytablerow);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error loadAdditionalRow :" + ex.Message);
        }
        finally {
            mytablerow = null;
            mytablecell = null;
        }

    }
    /// <summary>
    /// Method to load related info section into the target HtmlTableCell
    /// </summary>
    /// <param name="tdrelatedinfo"></param>
    public bool loadrelatedinfo(ref HtmlTableCell tdrelatedinfo, int type, bool inPageHeader)
    {
       
        
        // Builds a table with a title row, a spacer, one row per permitted link and a closing
        // spacer. The table is attached to tdrelatedinfo only when at least one link row was
        // added, and the return value says whether that happened. Links come from the sy_acr_mem
        // rows in their loaded order, and only rows whose mem_value3 reads "true" count.
        bool isrelaretdinfoadded = false;
        try
        {
            // Needs the page's is_rel_info_enabled flag to read "true" and the sy_acr_mem table to
            // exist; otherwise nothing is built and false is returned. DataSet table names are
            // matched without regard to case when only one table fits, so "page" finds the table
            // named "Page".
            if ((dsobjects.Tables["page"].Rows[0]["is_rel_info_enabled"].ToString()).ToLower() == "true" && 
                dsobjects.Tables["sy_acr_mem"] != null)
            {
                HtmlTable mytable = new HtmlTable();
                HtmlTableRow mytablerow1 = new HtmlTableRow();
                // The title row has three cells: an empty leading cell, the label cell and an
                // empty trailing cell. Link rows below use ColSpan 3 to cover all three.
                HtmlTableCell mytablecell = new HtmlTableCell();
                mytablecell.NoWrap = true;
                mytablerow1.Controls.Add(mytablecell);
                mytablecell = new HtmlTableCell();
                mytablecell.NoWrap = true;

                Label lblrelatedinfo = new Label();
                // In the page header the smaller icon and the Controlfont class are used;
                // elsewhere the alternate icon is shown with the label's default styling.
                if (inPageHeader)
                {
                    lblrelatedinfo.Text = "<img style=\"vertical-align:bottom\" src =Images/rel_info.GIF></img><span style=\"vertical-align:bottom\">&nbsp;Related Information</span>";
                    lblrelatedinfo.CssClass = "Controlfont";
                }
                else
                {
                    lblrelatedinfo.Text = "<img style=\"vertical-align:bottom\" src =Images/rel_info_24.GIF></img><span style=\"vertical-align:bottom\">&nbsp;Related Information</span>";
                }
                mytablecell.VAlign = "bottom";
                mytablecell.Controls.Add(lblrelatedinfo);
                mytablecell.Attributes.Add("class", "pgForm_title");
                mytablerow1.Controls.Add(mytablecell);
                mytablecell = new HtmlTableCell();
                mytablecell.NoWrap = true;
                mytablerow1.Controls.Add(mytablecell);
                mytablerow1.Attributes.Add("class", "pgForm_title");
                mytablerow1.Height = "25px";
                mytablerow1.VAlign = "Bottom";
                mytable.Controls.Add(mytablerow1);
                mytable.Width = "100%";
                loadAdditionalRow(ref mytable);

                //Bind type Pages display
                string pageid = dsobjects.Tables["Page"].Rows[0]["af_row_id"].ToString();
                string relpageid = dsobjects.Tables["page"].Rows[0]["page_id"].ToString();
                string relobjectid = dsobjects.Tables["page"].Rows[0]["object_id"].ToString();
                PageIcons pgicons = new PageIcons();
                // Each member row is handled by its mem_id. "bindpages" lists pagesets that use
                // tables bound on this page, "masterdetailpages" lists the related detail and
                // master pagesets, and any other id is a fixed link whose visible text is the
                // mem_id itself.
                foreach (DataRow dr in dsobjects.Tables["sy_acr_mem"].Rows)
                {
                    if (dr["mem_value3"].ToString().Trim().ToLower() == "true")
                    {
                        if (dr["mem_id"].ToString().ToLower() == "bindpages")
                        {
                            // "PagesetInfo" finds the PageSetInfo table through the
                            // case-insensitive name match. That table is missing when the page had
                            // no bound controls, and type 1 skips this block entirely.
                            if (dsobjects.Tables["PagesetInfo"] != null   && type != 1 && dsobjects.Tables["PagesetInfo"].Rows.Count > 0)
                            {
                                foreach (DataRow dr1 in dsobjects.Tables["PagesetInfo"].Rows)
                                {
                                    //Check if you have rights to the objects
                                    if (checkforrightswithobjectid(dr1["object_id"].ToString()))
                                    {
                                        Literal ltpagesetname = new Literal();

                                        string pgid = dr1["page_id"].ToString();

                                        // The icon comes from the first PagesetInfo row with the
                                        // same page_id, which can be this row or an earlier one
                                        // for the same page. A blank value or a failed lookup
                                        // falls back to Default.PNG.
                                        string pgicon = "Default.PNG";
                                        if (dsobjects.Tables["PagesetInfo"] != null)
                                        {
                                            try
                                            {
                                                pgicon = ((DataRow[])dsobjects.Tables["PagesetInfo"].Select("page_id='" + pgid + "'"))[0]["page_icon"].ToString();
                                                if (pgicon == "")
                                                {
                                                    pgicon = "Default.PNG";
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                pgicon = "Default.PNG";
                                            }
                                        }

                                        // Each link opens displaygrid.aspx with the menu id as mn
                                        // and the pageset's pageset_id, not its row id, as pgs_id.
                                        // The pageset name is shown next to an icon from
                                        // Images/MBIcons/small.
                                        ltpagesetname.Text = "&nbsp;&nbsp;&nbsp;<img src=Images/MBIcons/small/" +
                                            pgicon + "></img>" + "&nbsp;<a href=displaygrid.aspx?mn=" +
                                            dr1["menu_id"].ToString() + "&pgs_id=" +
                                            dr1["pageset_id"].ToString() + ">" + dr1["page_name"].ToString() + "</a>";

                                        // Every link sits in its own Grid_Row1 row with one cell
                                        // spanning the three title columns. Setting the flag here
                                        // is what later lets the table be attached.
                                        mytablecell = new HtmlTableCell();
                                        mytablecell.NoWrap = true;
                                        mytablecell.Controls.Add(ltpagesetname);
                                        mytablecell.ColSpan = 3;
                                        mytablerow1 = new HtmlTableRow();
                                        mytablerow1.Controls.Add(mytablecell);
                                        mytablerow1.Attributes.Add("class", "Grid_Row1");
                                        mytable.Controls.Add(mytablerow1);
                                        isrelaretdinfoadded = true;
                                    }
                                }
                            }
                        }
                        else if (dr["mem_id"].ToString().ToLower() == "masterdetailpages")
                        {
                            //Master Pages
                            if (dsobjects.Tables["DetailofMaster"] != null && dsobjects.Tables["DetailofMaster"].Rows.Count > 0)
                            {
                                // DetailofMaster rows are listed first and MasterofDetail rows
                                // after them, with no merging, so an object present in both tables
                                // gets two links. Icons here come from PageIcons.geticons rather
                                // than from the query result.
                                foreach (DataRow dr1 in dsobjects.Tables["DetailofMaster"].Rows)
                                {
                                    //Check if you have rights to the objects
                                    if (checkforrightswithobjectid(dr1["object_id"].ToString()))
                                    {
                                        Literal ltpagesetname = new Literal();
                                        string pgid = dr1["page_id"].ToString();
                                        ltpagesetname.Text = "&nbsp;&nbsp;&nbsp;<img src=" + pgicons.geticons(pgid, 1).ToString() + "></img>" + "&nbsp;<a href=displaygrid.aspx?mn=" +
                                            dr1["menu_id"].ToString() + "&pgs_id=" +
                                            dr1["pageset_id"].ToString() + ">" + dr1["page_name"].ToString() + "</a>";
                                        mytablecell = new HtmlTableCell();
                                        mytablecell.NoWrap = true;
                                        mytablecell.Controls.Add(ltpagesetname);
                                        mytablecell.ColSpan = 3;
                                        mytablerow1 = new HtmlTableRow();
                                        mytablerow1.Controls.Add(mytablecell);
                                        mytablerow1.Attributes.Add("class", "Grid_Row1");
                                        mytable.Controls.Add(mytablerow1);
                                        isrelaretdinfoadded = true;
                                    }
                                }
                            }
                            //Detail Pages
                            if (dsobjects.Tables["MasterofDetail"] != null && dsobjects.Tables["MasterofDetail"].Rows.Count > 0)
                            {
                                foreach (DataRow dr1 in dsobjects.Tables["MasterofDetail"].Rows)
                                {
                                    //Check if you have rights to the objects
                                    if (checkforrightswithobjectid(dr1["object_id"].ToString()))
                                    {
                                        Literal ltpagesetname = new Literal();
                                        string pgid = dr1["page_id"].ToString();
                                        ltpagesetname.Text = "&nbsp;&nbsp;&nbsp;<img src=" + pgicons.geticons(pgid, 1).ToString() + "></img>" + "&nbsp;<a href=displaygrid.aspx?mn=" +
                                            dr1["menu_id"].ToString() + "&pgs_id=" +
                                            dr1["pageset_id"].ToString() + ">" + dr1["page_name"].ToString() + "</a>";



                                        mytablecell = new HtmlTableCell();
                                        mytablecell.NoWrap = true;
                                        mytablecell.Controls.Add(ltpagesetname);
                                        mytablecell.ColSpan = 3;
                                        mytablerow1 = new HtmlTableRow();
                                        mytablerow1.Controls.Add(mytablecell);
                                        mytablerow1.Attributes.Add("class", "Grid_Row1");
                                        mytable.Controls.Add(mytablerow1);
                                        isrelaretdinfoadded = true;
                                    }

                                }
                            }
                        }
                        else
                        {
                            // Handles a fixed link. mem_value2 holds the object id used both for
                            // the read-rights check and for the sy_pg icon lookup, mem_value1 is
                            // the href and mem_id is the visible text. A failure inside is logged
                            // and drops only this link.
                            HDDatabase hd = new HDDatabase();
                            try
                            {
                                if (checkforrightswithobjectid(dr["mem_value2"].ToString()))
                                {
                                    try
                                    {
                                        // Despite its name, this variable holds the icon file of
                                        // the page built on that object, and it becomes
                                        // Default.PNG when the lookup is blank.
                                        string relpagesetid = hd.GetColumnValue("sy_pg", "page_icon", "object_id ='" + dr["mem_value2"].ToString().Replace("'", "''") + "'");
                                        if (relpagesetid == "")
                                        {
                                            relpagesetid = "Default.PNG";
                                        }
                                        string displayname = dr["mem_id"].ToString();
                                        Literal ltreports = new Literal();
                                        ltreports.Text = "&nbsp;&nbsp;&nbsp;<img src =Images/MBIcons/small/" + relpagesetid + "></img>" +
                                                         "&nbsp;<a href =" + dr["mem_value1"].ToString() + ">" + displayname + "</a>";
                                        mytablecell = new HtmlTableCell();
                                        mytablecell.NoWrap = true;
                                        mytablecell.Controls.Add(ltreports);
                                        mytablecell.ColSpan = 3;
                                        mytablerow1 = new HtmlTableRow();
                                        mytablerow1.Controls.Add(mytablecell);
                                        mytablerow1.Attributes.Add("class", "Grid_Row1");
                                        mytable.Controls.Add(mytablerow1);
                                        isrelaretdinfoadded = true;
                                    }

                                    catch (Exception ex)
                                    {
                                        LogWriter.WriteLog("Error DisplayGrid.aspx RelatedInfo Reports :" + ex.Message);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogWriter.WriteLog("Error loadrelatedinfo static:" + ex.Message);
                            }
                            finally
                            {
                                hd = null;
                            }
                        }
                    }
                }
                // The closing spacer is added even when no link qualified. In that case the whole
                // table is discarded, because it is attached only after at least one link was
                // added.
                mytable.CellSpacing = 0;
                mytable.CellPadding = 0;
                loadAdditionalRow(ref mytable);
                if (isrelaretdinfoadded) {
                    tdrelatedinfo.Controls.Add(mytable);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error loadrelatedinfo :" + ex.Message);

        }
        return isrelaretdinfoadded;
    }
    /// <summary>
    /// Method to load PageSteps Section into the target HtmlTableCell
    /// </summary>
    /// <param name="strPageSetId"></param>
    /// <param name="tdpagesteps"></param>
    public bool loadpagesteps(string strPageSetId, ref HtmlTableCell tdpagesteps, bool inPageHeader)
    {
        // Builds the Next Step table: a title row, a spacer, one row per active step the user may
        // see and a closing spacer. The table is attached to tdpagesteps only when at least one
        // step row was built, and the return value reports that. Steps come from the PageSteps
        // table loaded by the constructor, in seq order.
        bool isaddedrow = false;
        HDDatabase hd = new HDDatabase();
        PageIcons pgicons = new PageIcons();
        PageInfoLoad pg = new PageInfoLoad();
        
        try
        {
            // Requires the is_next_step_enabled flag to read "true" and at least one step row. If
            // the pagesteps table was never added, the lookup yields null, the Rows access throws,
            // the error is logged and false is returned.
            if ((dsobjects.Tables["Page"].Rows[0]["is_next_step_enabled"].ToString()).ToLower() == "true" && dsobjects.Tables["pagesteps"].Rows.Count > 0)
            {
                HtmlTable mytable = new HtmlTable();
                Label lblpagesteps = new Label();
                HtmlTableRow mytablerow = new HtmlTableRow();
                mytablerow.Attributes.Add("class", "pgForm_title");
                HtmlTableCell mytablecell = new HtmlTableCell();
                mytablecell.NoWrap = true;
                // Outside the page header the title row also gets the Back and Home buttons,
                // placed between the label cell and the 2pt trailing cell.
                if (inPageHeader)
                {
                    lblpagesteps.Text = "&nbsp;<img style=\"vertical-align:bottom\" src=\"Images/next_step.GIF\"></img><span style=\"vertical-align:bottom\">&nbsp;Next Step&nbsp;</span>";
                    lblpagesteps.CssClass = "controlfont";
                }
                else {
                    lblpagesteps.Text = "&nbsp;<img style=\"vertical-align:bottom\" src=\"Images/next_step_24.GIF\"></img><span style=\"vertical-align:bottom\">&nbsp;Next Step&nbsp;</span>";
                }
                mytablecell.Controls.Add(lblpagesteps);
                mytablecell.NoWrap = true;
                mytablerow.Controls.Add(mytablecell);
                if (!inPageHeader)
                {
                    loadPageStepsButtons(ref mytablerow);
                }
                mytablecell = new HtmlTableCell();
                mytablecell.Width = "2pt";
                mytablecell.Controls.Add(new LiteralControl("&nbsp;"));
                mytablerow.Controls.Add(mytablecell);
                mytable.Controls.Add(mytablerow);
                loadAdditionalRow(ref mytable);

                // Inactive steps are skipped. A "text" step shows its caption; a "page" step
                // becomes a link to the pageset of the page whose sy_pg af_row_id is stored in the
                // name column. Any other step type adds no row.
                foreach (DataRow dr in dsobjects.Tables["pagesteps"].Rows)
                {
                    if (dr["active"].ToString().ToLower() == "true")
                    {
                        if (dr["type"].ToString().ToLower() == "text")
                        {
                            mytablerow = new HtmlTableRow();
                            mytablerow.Attributes.Add("class", "Grid_Row1");

                            mytablecell = new HtmlTableCell();
                            mytablecell.NoWrap = true;
                            Label lbldesc = new Label();
                            lbldesc.Text = "&nbsp;&nbsp;" + dr["caption"].ToString();
                            mytablecell.Controls.Add(lbldesc);
                            mytablerow.Controls.Add(mytablecell);

                            mytablecell = new HtmlTableCell();
                            mytablecell.NoWrap = true;
                            mytablecell.Width = "2pt";
                            mytablerow.Controls.Add(mytablecell);

                            mytablecell = new HtmlTableCell();
                            mytablecell.NoWrap = true;
                            mytablerow.Controls.Add(mytablecell);
                            isaddedrow = true;
                        }
                        else if (dr["type"].ToString().ToLower() == "page")
                        {
                            pgicons = new PageIcons();
                            try
                            {
                                string pagesetid = dr["name"].ToString();
                                // Resolves the page into its pageset memberships with menu ids.
                                // Only the first result row is used, so a page in several pagesets
                                // links to whichever row the database returns first. An empty
                                // result makes Rows[0] throw, and the catch below logs it and
                                // skips only this step.
                                string sqlpageiconobjectid = "select A.pageset_id as pagesetaf_row_id,B.pageset_id as pageset_id,A.page_id,A.page_name,A.object_id,C.menu_id from sy_pgs_mem A, " +
                                                             "sy_pgs B" + ", sy_mnu C where B.pageset_id=C.pageset_id and B.af_row_id=A.pageset_id " +
                                                             "and page_id = (select page_id from sy_pg where af_row_id = '" + pagesetid.Replace("'", "''") + "')";
                                DataTable dtpageinfo = hd.GetDataTable(sqlpageiconobjectid);

                                // A null result or a missing read right builds nothing, and
                                // mytablerow keeps pointing at the previous row; the Parent check
                                // below depends on this.
                                if (dtpageinfo != null && checkforrightswithobjectid(dtpageinfo.Rows[0]["object_id"].ToString()))
                                {
                                    mytablerow = new HtmlTableRow();
                                    mytablerow.Attributes.Add("class", "Grid_Row1");

                                    mytablecell = new HtmlTableCell();
                                    mytablecell.NoWrap = true;
                                    Literal ltpageset = new Literal();
                                    // Uses the same link format as the related-info links:
                                    // displaygrid.aspx with the menu id as mn and pageset_id as
                                    // pgs_id. The icon path comes from PageIcons.geticons for the
                                    // resolved page.
                                    ltpageset.Text = "&nbsp;&nbsp;" + "<img src =" + pgicons.geticons(dtpageinfo.Rows[0]["page_id"].ToString(), 1) +
                                                        "></img>&nbsp;<a href = displaygrid.aspx?mn=" + dtpageinfo.Rows[0]["menu_id"].ToString() + "&pgs_id=" +
                                        dtpageinfo.Rows[0]["pageset_id"].ToString() + ">" + dtpageinfo.Rows[0]["page_name"].ToString() + "</a>";
                                    mytablecell.Controls.Add(ltpageset);
                                    mytablerow.Controls.Add(mytablecell);

                                    mytablecell = new HtmlTableCell();
                                    mytablecell.NoWrap = true;

                                    mytablecell.Width = "2pt";
                                    mytablerow.Controls.Add(mytablecell);

                                    mytablecell = new HtmlTableCell();
                                    mytablecell.NoWrap = true;
                                    mytablerow.Controls.Add(mytablecell);
                                    isaddedrow = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                LogWriter.WriteLog("Error displaygrid loadpagenextstep " + ex.Message);
                            }
                        }
                        // Step rows are attached to the table only here. When this step built
                        // nothing, mytablerow still refers to a row that already has a parent, so
                        // the check stops that row from being added a second time.
                        if (mytablerow.Parent == null)
                            mytable.Controls.Add(mytablerow);
                        mytable.CellPadding = 0;
                        mytable.CellSpacing = 0;
                        mytable.Width = "100%";
                    }




                }
                // The closing spacer is always added, but the table is attached only when a step
                // row was built. A list whose steps were all filtered out therefore shows nothing.
                loadAdditionalRow(ref mytable);
                if (isaddedrow)
                {
                    tdpagesteps.Controls.Add(mytable);
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error loadpagesteps:" + ex.Message);
        }
        finally
        {
            hd = null;
        }
        return isaddedrow;
    }
    /// <summary>
    /// Method to load PageSteps Buttons(Back and Home)
    /// </summary>
    /// <param name="mytablerow"></param>
    private void loadPageStepsButtons(ref HtmlTableRow mytablerow)
    {
        // Appends one right-aligned cell holding a Back control and a Home control, both drawn by
        // their CSS classes because neither has text. Both act only in the browser: Back calls
        // history.back(), and Home sets window.location to the user's home page. Each handler
        // returns false, so the LinkButton's own postback does not run.
        try
        {
            //Backbutton
            HtmlTableCell mytablecell = new HtmlTableCell();
            mytablecell.NoWrap = true;
            Label lblback = new Label();
            
            lblback.Attributes.Add("onClick", "javascript:history.back();return false;");
            lblback.Width = Unit.Pixel(24);
            lblback.Height = Unit.Pixel(24);
            lblback.Visible = true;
            lblback.CssClass ="linkBacksmalllogo searchpopup";
            lblback.ToolTip = "Previous";
            mytablecell.Controls.Add(lblback);
            Literal ltseparator = new Literal();
            ltseparator.Text = "&nbsp;&nbsp;";
            mytablecell.Controls.Add(ltseparator);
            //HomeButton
            LinkButton lblhome = new LinkButton();
            // homelink returns an empty string when its lookup fails, and the Home button then
            // points at an empty URL, which the browser resolves to the current page.
            string homelnk = homelink();
            lblhome.Width = Unit.Pixel(24);
            lblhome.Height = Unit.Pixel(24);
            lblhome.Attributes.Add("onclick", "javascript:window.location.href='" + homelnk + "';return false;");
            lblhome.CssClass = "linkhomesmalllogo";
            lblhome.ToolTip = "Home";
            lblhome.Visible = true;
            mytablecell.Controls.Add(lblhome);
            mytablecell.Align = "Right";
            mytablerow.Controls.Add(mytablecell);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error loadPageStepsButtons:" + ex.Message);
        }

    }
    /// <summary>
    /// Method to the the homelink
    /// </summary>
    /// <returns></returns>
    private string homelink()
    {
        // Asks Navigator for the user's home page URL. Any exception is logged and an empty string
        // is returned.
        string navurl = "";
        try
        {
            Navigator nv = new Navigator();
            navurl = nv.getUserHomePage();
            nv = null;
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error homlink :" + ex.Message);
        }
        return navurl;
    }

    /// <summary>
    /// Method to show the related records sections for the given record
    /// </summary>
    /// <param name="dsPageInfo"></param>
    /// <param name="strPagesetid"></param>
    /// <param name="htctarget"></param>
    public void GenerateRelatedRecordsSections(DataSet dsPageInfo, string strPagesetid, ref HtmlTableCell htctarget)
    {
        // Renders one grid per PageRelatedRecords row into a single outer table, which is attached
        // to htctarget only when at least one grid had content. A null DataSet, a missing table or
        // a table without rows ends the method with no change.
        int iCount = 0;
        if (dsPageInfo != null)
        {
            if (dsPageInfo.Tables.Count > 0)
            {
                if (dsPageInfo.Tables["PageRelatedRecords"] != null)
                {
                    if (dsPageInfo.Tables["PageRelatedRecords"].Rows.Count > 0)
                    {
                        HtmlTable httab = new HtmlTable();
                        httab.Width = "100%";
                        httab.CellPadding = 0;
                        httab.CellSpacing = 0;
                        httab.Border = 0;
                        // A 5px spacer row opens the outer table, and each grid that is kept is
                        // followed by an 8px spacer row.
                        HtmlTableRow htrspace = new HtmlTableRow();
                        HtmlTableCell htcspace = new HtmlTableCell();
                        htcspace.Height = "5px";
                        htrspace.Controls.Add(htcspace);
                        httab.Controls.Add(htrspace);

                        foreach (DataRow dr in dsPageInfo.Tables["PageRelatedRecords"].Rows)
                        {
                            htrspace = new HtmlTableRow();
                            htcspace = new HtmlTableCell();
                            htcspace.NoWrap = true;
                            HtmlTable dyntab = new HtmlTable();
                            string strPageIDQuery = "";
                            // A row's value is the af_row_id of a PageRelatedRecordQueries row
                            // whose report_base_sql becomes the query. A blank value or no match
                            // leaves the query empty, so CreateRelatedRecords returns an empty
                            // table and the row is skipped.
                            if (dsPageInfo.Tables["PageRelatedRecordQueries"] != null && 
                                dsPageInfo.Tables["PageRelatedRecordQueries"].Rows.Count > 0 && 
                                dr["value"].ToString().Trim() != "")
                            {
                                DataRow[] dr2 = dsPageInfo.Tables["PageRelatedRecordQueries"].Select("af_row_id='" + dr["value"].ToString() + "'");
                                if (dr2.Length > 0)
                                {
                                    strPageIDQuery = dr2[0]["report_base_sql"].ToString();
                                }
                            }

                            dyntab = CreateRelatedRecords(dr["page_id"].ToString(), dr["type"].ToString(), dr["title"].ToString(), dr["value"].ToString(), strPageIDQuery);
                            // Only grids with controls count. A query that returns no rows still
                            // produces a grid with title, header and a "No records available" row,
                            // so it counts as well.
                            if (dyntab.Controls.Count > 0)
                            {
                                iCount++;
                                htcspace.Controls.Add(dyntab);
                                htrspace.Controls.Add(htcspace);
                                httab.Controls.Add(htrspace);

                                htrspace = new HtmlTableRow();
                                htcspace = new HtmlTableCell();
                                htcspace.NoWrap = true;
                                htcspace.Height = "8px";
                                htrspace.Controls.Add(htcspace);
                                httab.Controls.Add(htrspace);
                            }
                        }
                        if (iCount > 0)
                        {
                            htctarget.Controls.Add(httab);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// This method will create html table data for related records
    /// </summary>
    /// <param name="pageid"></param>
    /// <param name="type"></param>
    /// <param name="title"></param>
    /// <param name="value"></param>
    ///  <param name="query"></param>
    private HtmlTable CreateRelatedRecords(string pageid, string type, string title, string value, string query)
    {
        // Only the type "query" (trimmed, any letter case) produces content, and only when both
        // value and query are non-blank; every other case returns the empty, pre-styled table.
        // Variables in the query are first filled in from the session. The SecurityFilter result
        // then replaces the raw table. owner_id is dropped after filtering, so the filter still
        // gets that column but the grid never shows it.
        HtmlTable httab = new HtmlTable();
        httab.Width = "100%";
        httab.CellPadding = 0;
        httab.CellSpacing = 0;
        httab.Border = 0;
        HDDatabase hd = new HDDatabase();
        if (type.Trim() != "")
        {
            switch (type.Trim().ToLower())
            {
                case "query":
                    if (value.Trim() != "" && query.Trim() != "")
                    {
                        query = ReplaceVariablesinQueries(query);
                        DataTable dt = hd.GetDataTable(query);                        
                        SecurityFilter security = new SecurityFilter();
                        dt = security.ApplySecurityforDataTable(dt);
                        RemoveOwnerIDField(ref dt);
                        if (dt != null)
                        {
                            httab = CreateHtmlTableFromDataTable(dt, title);
                        }
                    }
                    break;
            }
        }
        return httab;
    }
    /// <summary>
    /// This method is used to remove the owner id field from rel info and notes section
    /// </summary>
    /// <param name="dt"></param>
    private void RemoveOwnerIDField(ref DataTable dt)
    {
        // Drops the owner_id column when it exists. A null table, or one without that column, is
        // left as it is.
        if (dt != null)
        {
            if (dt.Columns.Contains("owner_id"))
            {
                dt.Columns.Remove("owner_id");
            }
        }
    }
    /// <summary>
    /// This method will replace the session variables in the query with the values
    /// </summary>
    /// <param name="sql"></param>
    /// <returns></returns>
    private string ReplaceVariablesinQueries(string sql)
    {

       
        // Fills in values from the session Hashtable "sysvar" and from security.loadAppVariables.
        // Nothing changes unless sysvar exists and the text contains "$" or "@". A dotted key maps
        // to a token made from its last segment wrapped in dollar signs: "usr.user_id" with value
        // 42 turns "$user_id$" in the text into "42". A key without dots is used as its own token.
        if (System.Web.HttpContext.Current.Session["sysvar"] != null)
        {
            System.Collections.Hashtable ht = (Hashtable)System.Web.HttpContext.Current.Session["sysvar"];
            if (ht != null)
            {
                if (sql.Trim().Contains("$") || sql.Trim().Contains("@"))
                {
                    Hashtable htqry = new Hashtable();
                    string qry = sql;
                    foreach (String key in ht.Keys)
                    {
                        if (key.Contains("."))
                        {
                            string[] arstr;
                            arstr = key.Split('.');
                            if (arstr.Length > 0)
                            {
                                int i = arstr.Length;
                                // Two dotted keys with the same last segment produce the same
                                // token. The indexer lets the one enumerated later win, and
                                // Hashtable enumeration order is not defined.
                                htqry["$" + arstr[i - 1].Trim() + "$"] = ht[key].ToString();
                            }
                        }
                        else
                        {
                            // Add throws when this exact token was already produced from a dotted
                            // key, and nothing in this path catches the exception.
                            htqry.Add(key, ht[key].ToString());
                        }
                    }

                    {
                        security sec = new security();
                        // The token table is passed by reference to loadAppVariables before any
                        // replacement, so every token it holds on return is applied.
                        sec.loadAppVariables(ref htqry);
                        // Tokens are replaced one after another in enumeration order. A token
                        // without delimiters, such as "@user", also replaces the start of
                        // "@username".
                        foreach (String key in htqry.Keys)
                        {
                            if (qry.Contains(key))
                            {
                                qry = qry.Replace(key, htqry[key].ToString());
                            }
                        }
                        // If the text became blank, the original SQL is kept instead.
                        if (qry.Trim() != "")
                        {
                            sql = qry;
                        }
                    }
                }
            }
        }
        return sql;
    }

    /// <summary>
    /// This method will form a html table from a datatable
    /// </summary>
    /// <param name="dt"></param>
    /// <returns></returns>
    private HtmlTable CreateHtmlTableFromDataTable(DataTable dt, string title)
    {
        // Renders a DataTable as a grid with a title row, a header row of column names, one row
        // per data row and a footer bar. Header and data rows start with a 2px gutter cell, so the
        // title, empty-result and footer cells span the column count plus one: with 4 columns they
        // span 5. A null table gives back the empty, pre-styled table.
        HtmlTable httable = new HtmlTable();
        httable.Width = "100%";
        httable.CellSpacing = 0;
        httable.CellPadding = 0;
        httable.Border = 0;
        if (dt != null)
        {
            Localization loc = new Localization();
            DynamicDisplayI dyndisplay = new DynamicDisplayI();
            // The user's UTC offset and culture are read once here and reused for every cell.
            string sUTC_Offset = dyndisplay.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
            CultureInfo culture = loc.getUserCulture();
            dyndisplay = null;
            loc = null;
            HtmlTableRow mytablerow = new HtmlTableRow();
            HtmlTableCell mytablecell = new HtmlTableCell();
            mytablerow.Attributes.Add("class", "grid_header_light");
            Label lblContent = new Label();
            lblContent.Text = "&nbsp;" + title + "&nbsp;";
            mytablecell.ColSpan = dt.Columns.Count + 1;
            mytablecell.Controls.Add(lblContent);
            mytablerow.Controls.Add(mytablecell);
            httable.Controls.Add(mytablerow);
            mytablerow = new HtmlTableRow();
            mytablerow.Attributes.Add("Class", "Grid_Header");
            mytablecell = new HtmlTableCell();
            mytablecell.Width = "2px";
            mytablerow.Controls.Add(mytablecell);
            foreach (DataColumn dc in dt.Columns)
            {
                mytablecell = new HtmlTableCell();
                SetRelatedRecordsAlignments(ref mytablecell, dc.DataType.ToString());
                Label lblHeader = new Label();
                lblHeader.Text = "&nbsp;" + dc.ColumnName + "&nbsp;";
                mytablecell.Controls.Add(lblHeader);
                mytablerow.Controls.Add(mytablecell);
            }
            httable.Controls.Add(mytablerow);
            mytablerow = new HtmlTableRow();
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // (i + 1) % 2 alternates the row class. The first row (i = 0) gets Grid_Row1,
                    // the second Grid_Row0 and the third Grid_Row1 again. The mouse-out handler
                    // restores the same class that the mouse-over handler replaced with
                    // Grid_Scroll_BG.
                    int stylecounter = (i + 1) % 2;
                    mytablerow = new HtmlTableRow();
                    mytablerow.VAlign = "middle";
                    mytablerow.Height = "25px";
                    mytablerow.Attributes.Add("Class", "Grid_Row" + stylecounter);
                    mytablerow.Attributes.Add("onMouseOver", "this.className='Grid_Scroll_BG'");
                    mytablerow.Attributes.Add("onMouseOut", "this.className='Grid_Row" + stylecounter + "'");
                    mytablecell = new HtmlTableCell();
                    mytablecell.Width = "2px";
                    mytablerow.Controls.Add(mytablecell);
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        mytablecell = new HtmlTableCell();
                        SetRelatedRecordsAlignments(ref mytablecell, dt.Columns[j].DataType.ToString());
                        // Each value is localized first and HTML-encoded afterwards, so characters
                        // in the data appear as text rather than markup.
                        string strvalue = ApplyUserLocaleSettings(dt.Rows[i][j].ToString(),dt.Columns[j].DataType.ToString(), sUTC_Offset, culture);
                        Label lblvalue = new Label();
                        lblvalue.Text = "&nbsp;" + HttpUtility.HtmlEncode(strvalue) + "&nbsp;";
                        mytablecell.Controls.Add(lblvalue);
                        mytablerow.Controls.Add(mytablecell);
                    }
                    httable.Controls.Add(mytablerow);
                }
            }
            else
            {
                // An empty result still shows the title and header rows, followed by a single "No
                // records available" row.
                int stylecounter = 1;
                mytablerow = new HtmlTableRow();
                mytablerow.Attributes.Add("Class", "Grid_Row" + stylecounter);
                mytablecell = new HtmlTableCell();
                Label lblmaincontent = new Label();
                lblmaincontent.Text = "&nbsp;No records available&nbsp;";
                mytablecell.Controls.Add(lblmaincontent);
                mytablecell.ColSpan = dt.Columns.Count + 1;
                mytablerow.Controls.Add(mytablecell);
                httable.Controls.Add(mytablerow);
            }
            // A 30px Grid_Header bar with an empty label closes every grid.
            mytablecell = new HtmlTableCell();
            Label lbldivide = new Label();
            lbldivide.Text = "";
            mytablecell.Controls.Add(lbldivide);
            mytablecell.Attributes.Add("Class", "Grid_Header");
            mytablecell.ColSpan = dt.Columns.Count + 1;
            mytablerow = new HtmlTableRow();
            mytablerow.Height = "30px";
            mytablerow.Controls.Add(mytablecell);
            httable.Controls.Add(mytablerow);
        }
        return httable;
    }
    /// <summary>
    /// This method is used to apply alignment properties
    /// </summary>
    /// <param name="htc"></param>
    /// <param name="datatype"></param>
    private void SetRelatedRecordsAlignments(ref HtmlTableCell htc, string datatype)
    {
        try
        {
            // The type name comes from Type.ToString(), such as "System.Int32", and is compared in
            // lower case. Booleans, dates and strings align left; decimals, 32-bit integers and an
            // empty name align right. Every other type, for example System.Int64 or System.Double,
            // is centered.
            switch (datatype.ToLower().Trim())
            {
                case "system.boolean":
                case "system.datetime":
                case "system.string":
                    htc.Align = "Left";
                    break;
                case "":
                case "system.decimal":
                case "system.int32":
                    htc.Align = "Right";
                    break;
                default:
                    htc.Align = "center";
                    break;
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : SetRelatedRecordsAlignments: " + ex.Message);
        }
    }
    /// <summary>
    /// This method is used to apply the locale and show values
    /// </summary>
    /// <param name="value"></param>
    /// <param name="datatype"></param>
    /// <param name="sutc_offset"></param>
    /// <param name="cul"></param>
    /// <returns></returns>
    private string ApplyUserLocaleSettings(string value, string datatype, string sutc_offset, CultureInfo cul)
    {
        // Blank values pass through unchanged. DateTime text goes through
        // Localization.getDateTime4TimeZone with the user's offset. Decimal text is parsed in the
        // current culture and printed in the user's culture, so 1234.5 becomes 1234,5 for a German
        // user culture. Any other type, and any value that fails to convert, is returned unchanged
        // because the catch is empty.
        string retval = value;
        if (retval.Trim() != "")
        {
            try
            {
                if (datatype.ToLower().Trim() == "system.datetime".ToLower())
                {
                    Localization loc = new Localization();
                    retval = loc.getDateTime4TimeZone(retval, sutc_offset, false, false);
                }
                else if (datatype.ToLower().Trim() == "system.decimal")
                {
                    // This conversion throws on non-numeric text, which sends it to the empty
                    // catch with the value unchanged.
                    Convert.ToDecimal(retval);
                    retval = decimal.Parse(retval).ToString(cul);
                }

            }
            catch
            {
            }
        }
        return retval;
    }
    /// <summary>
    /// This method will create a expanded notes section
    /// </summary>
    /// <param name="htcmain"></param>
    /// <param name="strkeyvalue"></param>
    public HtmlTable CreateExpandedNotesSection(ref HtmlTableCell htcmain, string strkeyvalue)
    {
        // Loads the notes attached to strkeyvalue, newest first. Each note becomes one framed row
        // in a table added to htcmain, with line-break rows only between notes, so 3 notes give 5
        // rows. The table is returned after it has been added to htcmain. With no notes, htcmain
        // itself is centered and shows "No records available", and the returned table is empty. A
        // blank key leaves htcmain untouched.
        HDDatabase hd = new HDDatabase();
        HtmlTable httab = new HtmlTable();
        httab.Width = "100%";
        DataSet ds = new DataSet();
        HtmlTableRow htr = new HtmlTableRow();
        HtmlTableCell htc = new HtmlTableCell();
        try
        {
            if (strkeyvalue.Trim() != "")
            {
                DynamicDisplayI dynobj = new DynamicDisplayI();
                // The user's UTC offset is read once and shared by every note's date formatting.
                string sUTC_Offset = dynobj.getUserSetting("sy_usr", "time_zone", "sy_timezone", "utc_offset", "timezone_id");
                dynobj = null;
                string sqlnotes = "select * from sy_notes where related_af_row_id = '" + strkeyvalue.Replace("'", "''") + "' order by notes_date desc";
                ds = hd.GetDataset(sqlnotes);
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                            {
                                htc = new HtmlTableCell();
                                htr = new HtmlTableRow();
                                CreateHtmlTableForNotes(ref htc, ds.Tables[0].Rows[i], sUTC_Offset);
                                htr.Controls.Add(htc);
                                httab.Controls.Add(htr);
                                // The separator row is skipped after the last note, so separators
                                // fall only between notes.
                                if (i != (ds.Tables[0].Rows.Count - 1))
                                {
                                    htc = new HtmlTableCell();
                                    htr = new HtmlTableRow();
                                    htc.Controls.Add(new LiteralControl("</br>"));
                                    htr.Controls.Add(htc);
                                    httab.Controls.Add(htr);
                                }
                            }
                            htcmain.Controls.Add(httab);
                        }
                        else
                        {
                            Label lblnotesnorecords = new Label();
                            lblnotesnorecords.Text = "No records available";
                            htcmain.Align = "center";
                            htcmain.Attributes.Add("class", "Grid_Row1");
                            htcmain.Controls.Add(lblnotesnorecords);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            
            LogWriter.WriteLog("Error : CreateExpandedNotes : " + ex.Message);
        }
        finally
        {
            hd = null;
            ds = null;
        }
        return httab;
    }
    /// <summary>
    /// This method will create a table for notes.
    /// </summary>
    /// <param name="htcmain"></param>
    /// <param name="dr"></param>
    /// <param name="sUTC_Offset"></param>
    private void CreateHtmlTableForNotes(ref HtmlTableCell htcmain, DataRow dr, string sUTC_Offset)
    {
        try
        {
            // Builds one note as a NotesTable with three rows. The first holds the date, title and
            // edit or copy buttons, the second the encoded note text, and the third the owner,
            // last editor and last update time. Nothing is added when htcmain or dr is null, and
            // an exception is logged before htcmain receives anything.
            HtmlTable httab = new HtmlTable();
            httab.CellPadding = 1;
            httab.CellSpacing = 0;
            httab.Width = "100%";
            httab.Attributes.Add("class", "NotesTable");
            HtmlTableRow htrow = new HtmlTableRow();
            HtmlTableCell htcell = new HtmlTableCell();
            if (htcmain != null && dr != null)
            {
                HDDatabase hd = new HDDatabase();
                // The whole sy_usr table is loaded for each note so that owner_id and modified_by
                // can be turned into names. The display column is chosen by getUserDisplayName.
                DataTable dtusr = hd.GetDataTable("select "+getUserDisplayName()+" as display_name,af_row_id from sy_usr");
                htcell = new HtmlTableCell();
                htrow = new HtmlTableRow();
                htcell.Attributes.Add("class", "Grid_Header");
                htcell.Controls.Add(getHeaderInfoForViewAllNotes(dr, sUTC_Offset));

                htrow.Controls.Add(htcell);            
                httab.Controls.Add(htrow);

                htcell = new HtmlTableCell();
                htcell.Style.Add(HtmlTextWriterStyle.Left, "2px");
                htcell.Attributes.Add("class", "Grid_Row1");
                htcell.Attributes.Add("style", "background-color:white");
                htrow = new HtmlTableRow();
                Label lblnotes = new Label();
                // The text is HTML-encoded first, and only then are its CRLF pairs turned into
                // <br/>. The inserted tags therefore stay markup while everything else in the note
                // shows as text.
                lblnotes.Text = ReplaceSpecialCharacters(HttpUtility.HtmlEncode(dr["notes"].ToString()));
                htcell.Controls.Add(lblnotes);
                htrow.Controls.Add(htcell);
                httab.Controls.Add(htrow);
                
                htcell = new HtmlTableCell();
                htrow = new HtmlTableRow();
                HtmlTable httabbottom = new HtmlTable();
                httabbottom.CellSpacing = 0;
                httabbottom.CellPadding = 0;
                httabbottom.Border = 0;
                httabbottom.Width = "100%";

                HtmlTableRow htrbottom = new HtmlTableRow();
                HtmlTableCell htcbottom = new HtmlTableCell();
                htcbottom.Width = "33%";
                htcbottom.Attributes.Add("class", "Dynamic_HtmlTableCell");
                Literal ltowner = new Literal();
                // An unknown user id shows an empty name, because GetOwnerID returns an empty
                // string when no row matches.
                ltowner.Text = "<B>Owner: </B>" + HttpUtility.HtmlEncode(GetOwnerID(dr["owner_id"].ToString(), dtusr));
                htcbottom.Controls.Add(ltowner);
                htrbottom.Controls.Add(htcbottom);

                Literal ltmodifiedby = new Literal();
                ltmodifiedby.Text = "<B>Last Modified By: </B>" + HttpUtility.HtmlEncode(GetOwnerID(dr["modified_by"].ToString(), dtusr));
                htcbottom = new HtmlTableCell();
                htcbottom.Width = "33%";
                htcbottom.Attributes.Add("class", "Dynamic_HtmlTableCell");
                htcbottom.Controls.Add(ltmodifiedby);
                htrbottom.Controls.Add(htcbottom);

                Literal ltmodifiedat = new Literal();
                // The update time goes through the "DT" branch, so it is converted with the user's
                // UTC offset.
                ltmodifiedat.Text = "<B>Last Updated at: </B>" + manageDateTimeValues("DT", dr["modified_at"].ToString(), sUTC_Offset);
                htcbottom = new HtmlTableCell();
                htcbottom.Width = "33%";
                htcbottom.Attributes.Add("class", "Dynamic_HtmlTableCell");
                htcbottom.Controls.Add(ltmodifiedat);
                htrbottom.Controls.Add(htcbottom);

                httabbottom.Controls.Add(htrbottom);
                
                htcell.Controls.Add(httabbottom);
                htcell.Attributes.Add("class", "Grid_Row1");
                htrow.Controls.Add(htcell);
                httab.Controls.Add(htrow);

                htcmain.Controls.Add(httab);
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : CreateHtmlTableForNotes : " + ex.Message);
        }
    }
    /// <summary>
    /// This method manages the display of date and time values of note displays
    /// </summary>
    /// <param name="type"></param>
    /// <param name="input"></param>
    /// <param name="sUTC_Offset"></param>
    /// <returns></returns>
    private string manageDateTimeValues(string type, string input, string sUTC_Offset)
    {
        // A blank type or empty input comes back unchanged. "DA" parses the text with the current
        // culture and prints it in the format from Localization.getDateFormat. "DT" converts it
        // through getDateTime4TimeZone with the user's offset, and any other type returns the
        // input. On a parse or conversion error the input is returned, because retval is replaced
        // only after a successful call.
        if (type.Trim() == "")
        {
            return input;
        }
        else {
            if (input.Length < 1)
            {
                return input;
            }
            else {
                string retval = input;
                try
                {

                    switch (type)
                    {
                        case "DA":
                            DateTime dt = DateTime.Parse(input);
                            Localization loc = new Localization();
                            retval = dt.ToString(loc.getDateFormat());
                            loc = null;
                            break;
                        case "DT":
                            Localization loc2 = new Localization();
                            retval = loc2.getDateTime4TimeZone(input, sUTC_Offset, false, true);
                            loc2 = null;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteLog("Error in manageDateTimeValues. " + ex.Message);

                }
                return retval;
            }
        }
    }
    /// <summary>
    /// This method replaces line breaks in the given text with html line breaks
    /// </summary>
    /// <returns></returns>
    private string ReplaceSpecialCharacters(string data) {
        // Only CRLF pairs become <br/>; a lone LF or CR stays as it is. A null input throws inside
        // the try, is logged, and null is returned.
        try
        {
            if (data.Trim() != "") {
                data = data.Replace("\r\n", "<br/>");
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : ReplaceSpecialCharacters :" + ex.Message);
        }
        return data;
    }
    /// <summary>
    /// This method will provide the owner's name
    /// </summary>
    /// <param name="af_row_id"></param>
    /// <param name="dt"></param>
    /// <returns></returns>
    private string GetOwnerID(string af_row_id, DataTable dt)
    {
        // Returns the display_name of the first row in dt whose af_row_id equals the given id. It
        // returns an empty string when dt is null or empty, when nothing matches, or when the
        // filter expression fails, as it does for an id containing a quote.
        string displayname = "";
        try
        {
            if (dt!=null && dt.Rows.Count>0) {
                DataRow[] drarr = dt.Select("af_row_id='" + af_row_id + "'");
                if (drarr.Length > 0) {
                    displayname = drarr[0]["display_name"].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : GetOwnerID :" + ex.Message);
        }
        return displayname;
    }
    /// <summary>
    /// This method is used to check if user is provided username as titlefield then it will show user's display name if available else username
    /// </summary>
    /// <returns></returns>
    public string getUserDisplayName()
    {
        // Reads the mem_id of one fixed sy_acr_mem row and returns it as the column that holds
        // user display names, or "user_id" when that value is blank. CreateHtmlTableForNotes
        // places the result directly into a select list.
        HDDatabase hd = new HDDatabase();
        string titlefield = hd.GetColumnValue("sy_acr_mem", "mem_id", "af_row_id='30583eb791cb7d5b'");
        if (titlefield.Trim().Length == 0) { titlefield = "user_id"; }
        return titlefield;
    }
    /// <summary>
    /// This method is to get header title and edit and copy buttons for notes
    /// </summary>
    /// <param name="dr"></param>
    /// <param name="sUTC_offset"></param>
    /// <returns></returns>
    private HtmlTable getHeaderInfoForViewAllNotes(DataRow dr, string sUTC_offset)
    {
        // Builds a one-row table with two cells. An 80% cell holds the formatted note date and the
        // encoded title, and a 20% right-aligned cell holds Edit and Copy image buttons when the
        // pageset rights allow them. The row is added to the table only at the end, so any
        // exception, such as a missing mn query-string value, returns an empty table.
        security sec = new security();
        bool hasedit = false;
        bool hascopy = false;
        bool hasdelete = false;
        HtmlTable httop = new HtmlTable();
        try
        {
            httop.CellSpacing = 0;
            httop.CellPadding = 0;
            httop.Border = 0;
            httop.Width = "100%";

            HtmlTableRow httoprow = new HtmlTableRow();
            HtmlTableCell httopcell = new HtmlTableCell();
            httopcell.Attributes.Add("class", "Grid_Header");
            Label lbltoptitle = new Label();
            lbltoptitle.Style.Add(HtmlTextWriterStyle.TextAlign, "Left");
            lbltoptitle.Text = "&nbsp;" + HttpUtility.HtmlEncode(manageDateTimeValues("DA", dr["notes_date"].ToString(), sUTC_offset)) + " - " + HttpUtility.HtmlEncode(dr["title"].ToString());
            httopcell.Width = "80%";
            httopcell.Controls.Add(lbltoptitle);
            httoprow.Controls.Add(httopcell);

            httopcell = new HtmlTableCell();
            httopcell.Attributes.Add("class", "Grid_Header");

            // The base is the request URL up to and including its last slash, so the
            // DynamicScreen.aspx links are built in the current page's folder.
            string fullPath = HttpContext.Current.Request.Url.AbsoluteUri.Substring(0, HttpContext.Current.Request.Url.AbsoluteUri.LastIndexOf('/') + 1);
            string dynamicscreenlink = "DynamicScreen.aspx";
            string pagesetid = getPagesetId(dr["related_object_id"].ToString());
            string SmarttasksMenuKey = HttpContext.Current.Request.QueryString["mn"].ToString();
            string indirectlink = "";
            // Rights are read for the pageset of the note's related object, and hascopy and
            // hasedit are filled through the ref arguments.
            sec.getPagesetRights(pagesetid, ref hascopy, ref hasedit, ref hasdelete);


            if (hasedit)
            {
                // The edit link carries the pageset, the note's own af_row_id as PK, the current
                // menu key as mn and the related record as MK; the copy link adds CPY=0 to the
                // same values. PostBackUrl makes the button post the form to that URL, and
                // CausesValidation false keeps page validators from blocking the click.
                indirectlink = fullPath + dynamicscreenlink + "?pgs_id=" + pagesetid + "&PK=" + dr["af_row_id"].ToString() + "&mn=" + SmarttasksMenuKey + "" + "&MK=" + dr["related_af_row_id"].ToString();

                ImageButton imbedittop = new ImageButton();
                imbedittop = new ImageButton();
                // The note's af_row_id is part of each button ID, so the buttons of different
                // notes on one page get distinct IDs.
                imbedittop.ID = "btnEditTop" + dr["af_row_id"].ToString();
                imbedittop.ImageUrl = "images/mb_button_edit.gif";
                imbedittop.ToolTip = "Edit";
                imbedittop.AlternateText = "Edit";
                imbedittop.PostBackUrl = indirectlink;
                imbedittop.CausesValidation = false;
                httopcell.Controls.Add(imbedittop);
                httopcell.Controls.Add(new LiteralControl("&nbsp;"));
            }
            if (hascopy)
            {
                indirectlink = fullPath + dynamicscreenlink + "?pgs_id=" + pagesetid + "&PK=" + dr["af_row_id"].ToString() + "&mn=" + SmarttasksMenuKey + "&CPY=0" + "&MK=" + dr["related_af_row_id"].ToString();
                ImageButton imbcopytop = new ImageButton();
                imbcopytop = new ImageButton();
                imbcopytop.ID = "btnCpyTop" + dr["af_row_id"].ToString();
                imbcopytop.ToolTip = "Copy";
                imbcopytop.AlternateText = "Copy";
                imbcopytop.PostBackUrl = indirectlink;
                imbcopytop.CausesValidation = false;
                imbcopytop.ImageUrl = "images/mb_button_copy.gif";
                httopcell.Controls.Add(imbcopytop);
                httopcell.Controls.Add(new LiteralControl("&nbsp;"));
            }
            httopcell.Align = "Right";
            httopcell.Width = "20%";
            httoprow.Controls.Add(httopcell);
            
            httop.Controls.Add(httoprow);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("Error : getHeaderButtonsForViewAllNotes:" + ex.Message);
        }
        return httop;
    }
    /// <summary>
    /// This method returns the pageset id for given object id
    /// </summary>
    /// <param name="Object_Id"></param>
    /// <returns></returns>
    private string getPagesetId(string Object_Id)
    {
        // Walks from the object's sy_obj af_row_id to its object_id, then to the sy_pg page for
        // that object, its sy_pgs_mem membership and finally the sy_pgs pageset_id. Each step uses
        // "=" with a subquery, so more than one match at any level makes the database reject the
        // query. That error, like any other, is logged and an empty string is returned.
        HDDatabase hd = new HDDatabase();
        string pagesetid = "";
        try
        {
            string getpagesetid = "select pageset_id from sy_pgs where af_row_id=("+
                                    "select pageset_id from sy_pgs_mem where page_id=("+
                                    "select page_id from sy_pg where object_id=(" +
                                    "select object_id from sy_obj where af_row_id='"+Object_Id.Replace("'", "''")+"')));";
            pagesetid = hd.GetColumnValue(getpagesetid);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("getPagesetId : Error : " + ex.Message);
        }
        return pagesetid;
    }
    /// <summary>
    /// Escapes backslashes, then single quotes, then double quotes, so the text can sit inside a
    /// quoted JavaScript string. Backslashes must go first, or the backslashes added for the quotes
    /// would be doubled again. For a'b\c the result is a\'b\\c. Blank text is returned unchanged.
    /// </summary>
    public string includeJavascriptEscapes(string inp) {
        if (inp.Trim() == "") { return inp; }
        string[] search;
        string[] replace;
        try
        {
            search = new string[] { "\\", "'", "\"" };
            replace = new string[] { "\\\\", "\\'", "\\\"" };
            for (int counter = 0; counter < (search.Length); counter++)
            {
                inp = inp.Replace(search[counter], replace[counter]);
            }
            return inp;
        }
        catch (Exception )
        {
            return inp;
        }
    }
}
