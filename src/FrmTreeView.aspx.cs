/*
 * Builds a grid of per-category panels inside divtree during page initialization. Each panel holds
 * a quantity text box and a TreeView whose category node holds that category's test types, and
 * each test type holds its parameters; all of this comes from repeated stored-procedure calls
 * through one AccessDB. Each TreeView built is collected in arrTreeView, and Page_Load and
 * btnAdd_Click walk that list to read the category node at index 1. Because a new page instance
 * handles each request, these lists only hold what addTestCatCheckBox built during the current
 * request. TreeNodeEx is a node subclass that renders its own Quantity label and text box after
 * its text.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DataAccessLayer;
using System.Drawing;

public partial class FrmTreeView : System.Web.UI.Page
{
    DataTable dtItemInfo = null;
    DataTable dtagency = null;

    /// <summary>
    /// Reassigned for each category in addTestCatCheckBox, so afterwards it refers to the last
    /// category's checkbox; every one of them is also kept in arrTestCategory.
    /// </summary>
    CheckBox chk = null;
    CheckBox ChkTestType = null;
    CheckBoxList chklist = null;
    CheckBoxList chkTestTypelist = null;

    /// <summary>
    /// Shared by every query on the page. Each query opens dbManager, creates its parameters,
    /// executes, then closes and disposes it before the next query opens it again.
    /// </summary>
    AccessDB dbobj = new AccessDB();

    /// <summary>
    /// arrTestCategory gets one checkbox per category row. arrParaList gets each category node
    /// once. arrTreeView gets one TreeView per category that has at least one test type.
    /// </summary>
    ArrayList arrTestCategory = new ArrayList();
    ArrayList arrTestType = new ArrayList();
    ArrayList arrParaList = new ArrayList();
    ArrayList arrTreeView = new ArrayList();

    /// <summary>
    /// Replaced for each category in addTestCatCheckBox, so after the build this field points at
    /// the last tree created.
    /// </summary>
    TreeView trv = new TreeView();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Index 1 of each tree is the category node, because addTestCatCheckBox adds a TreeNodeEx
        // at index 0 first.
        if (arrTreeView.Count > 0)
        {
            for (int i = 0; i < arrTreeView.Count; i++)
            {
                TreeView trv1 = (TreeView)arrTreeView[i];
                TreeNode node = trv1.Nodes[1];
                Convert.ToInt32(node.Value);
            }
            
        }
    }

    /// <summary>
    /// The controls are built here, not in Page_Load, so that they exist with the same IDs before
    /// view state and posted values are applied. That lets checkbox states and quantity text
    /// survive a postback.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        addTestCatCheckBox();
    }

    /// <summary>
    /// Runs raw SQL against the dbLIMSConnString connection. SqlDataAdapter.Fill opens and closes
    /// the connection itself, so no explicit Open is needed.
    /// </summary>
    private DataSet GetDataSet(string sql)
    {
        string connectionString = ConfigurationManager.ConnectionStrings["dbLIMSConnString"].ToString();
        SqlDataAdapter da = new SqlDataAdapter(sql, connectionString);

        DataSet ds = new DataSet();

        da.Fill(ds);

        da.Dispose();

        return ds;
    }

    private void addTestCatCheckBox()
    {
        Int32 cnt = 0;
        // Clearing first means a second call replaces the grid instead of appending a copy of it.
        divtree.Controls.Clear();
        DataSet dsCategory = new DataSet();
        DataSet ds, ds1;

        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(8);
        // Flag 6 on sp_tbTestCategory lists the categories. The other inputs are placeholders, and
        // the three outputs are declared with size 150.
        dbobj.dbManager.AddParameters(0, "@flag", 6, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@TestCatId", 0, "Input", 0);
        dbobj.dbManager.AddParameters(2, "@TestCatNm", "temp", "Input", 0);
        dbobj.dbManager.AddParameters(3, "@TestCatDescription", 0, "Input", 0);
        dbobj.dbManager.AddParameters(4, "@Quantity", 0, "Input", 0);
        dbobj.dbManager.AddParameters(5, "@ResultId", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(6, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(7, "@OutParaTable", "inoutparam", "Output", 150);
        dsCategory = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestCategory");
        dbobj.dbManager.Close();
        dbobj.dbManager.Dispose();

        // With no tables or no rows, divtree is left empty.
        if (dsCategory.Tables.Count != 0 && dsCategory.Tables[0].Rows.Count > 0)
        {
            HtmlTable main_table = new HtmlTable();
            HtmlTable category_table = new HtmlTable();
            HtmlTable sub_table = new HtmlTable();
            HtmlTable dept_table = new HtmlTable();

            main_table.Width = "100%";
            category_table.Width = "100%";

            // category_id_row only receives empty cells. paralist_row receives one cell per
            // category, holding that category's panel.
            HtmlTableRow category_id_row = new HtmlTableRow();
            HtmlTableRow paralist_row = new HtmlTableRow();
            HtmlTableCell paralist_td;

            TextBox txt = new TextBox();
            HtmlTable tabTestQty;
            HtmlTableRow trTestQty;
            HtmlTableCell tdTestQty, tdTestQty_txt;

            foreach (DataRow drCategory in dsCategory.Tables[0].Rows)
            {
                tabTestQty = new HtmlTable();
                trTestQty = new HtmlTableRow();
                tdTestQty = new HtmlTableCell();
                tdTestQty_txt = new HtmlTableCell();


                tdTestQty.Align = "Left";
                tdTestQty_txt.Align = "Left";
                tdTestQty.Width = "35%";
                tdTestQty_txt.Width = "65%";
                tabTestQty.Width = "80%";

                //render category ids in the table
                HtmlTableCell category_id_td = new HtmlTableCell();
                paralist_td = new HtmlTableCell();
                string name = Convert.ToString(drCategory["TestCatNm"]);
                // Convert.ToInt16 limits category IDs to -32768..32767; anything larger throws
                // OverflowException here.
                int value = Convert.ToInt16(Convert.ToString(drCategory["TestCatID"]));

                chk = new CheckBox();

                chk.Text = name;
                // For example, category ID 5 gives checkbox ID "Chk5".
                chk.ID = "Chk" + value;
                chk.ForeColor = Color.White;
                arrTestCategory.Add(chk);
                category_id_td.Align = "left";
                category_id_row.Controls.Add(category_id_td);

                Panel pn = new Panel();
                pn.Width = 230;

                //Textbox for category quantity
                txt = new TextBox();
                txt.Width = 80;

                //TreeView for parameters
                trv = new TreeView();
                trv.Nodes.Clear();
                trv.ForeColor = Color.White;

                //creating main node for each category
                TreeNode node = new TreeNode();
                TreeNodeEx trNodeEx = new TreeNodeEx();

                trv.ID = "trv" + drCategory["TestCatID"].ToString();
                node.Text = drCategory["TestCatNm"].ToString();
                node.Value = drCategory["TestCatID"].ToString();
                // For example, a category named "Blood Panel" with ID 5 gives tree ID "trv5" and
                // text box ID "txtBloodPanel_5". The spaces are stripped so the ID stays a single
                // token.
                txt.ID = "txt" + node.Text.Replace(" ", "") + "_" + node.Value;


                node.ShowCheckBox = true;
                node.SelectAction = TreeNodeSelectAction.SelectExpand;
                // This order matters: the TreeNodeEx must be at index 0 and the category node at
                // index 1. btnAdd_Click casts Nodes[0] to TreeNodeEx, and it and Page_Load read
                // Nodes[1].
                trv.Nodes.Add(trNodeEx);
                trv.Nodes.Add(node);

                //test type details for the category node
                dbobj.dbManager.Open();
                dbobj.dbManager.CreateParameters(9);
                // Flag 9 on sp_tbTestTypeMaster returns the test types for the category ID held in
                // node.Value.
                dbobj.dbManager.AddParameters(0, "@flag", 9, "Input", 0);
                dbobj.dbManager.AddParameters(1, "@TestTypeId", 0, "Input", 0);
                dbobj.dbManager.AddParameters(2, "@TestCatID", Convert.ToInt32(node.Value), "Input", 0);
                dbobj.dbManager.AddParameters(3, "@TestTypeNm", "temp", "Input", 0);
                dbobj.dbManager.AddParameters(4, "@TestTypeDescription", 0, "Input", 0);
                dbobj.dbManager.AddParameters(5, "@Observation", 0, "Input", 0);
                dbobj.dbManager.AddParameters(6, "@ResultId", "inoutparam", "Output", 150);
                dbobj.dbManager.AddParameters(7, "@OutParaID", "inoutparam", "Output", 150);
                dbobj.dbManager.AddParameters(8, "@OutParaTable", "inoutparam", "Output", 150);
                ds1 = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestTypeMaster");
                dbobj.dbManager.Close();
                dbobj.dbManager.Dispose();


                // A category with no test types gets no panel, no quantity box and no entry in
                // arrTreeView.
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        TreeNode tnTestType = new TreeNode();
                        tnTestType.Text = dr["TestTypeNm"].ToString();
                        tnTestType.Value = dr["TestTypeID"].ToString();
                        tnTestType.ShowCheckBox = true;
                        tnTestType.SelectAction = TreeNodeSelectAction.SelectExpand;

                        dbobj.dbManager.Open();
                        dbobj.dbManager.CreateParameters(12);
                        // Flag 8 on sp_tbTestParaMaster returns the parameters of this one test
                        // type. It runs once per test type, so a category with n types costs n
                        // parameter queries.
                        dbobj.dbManager.AddParameters(0, "@flag", 8, "Input", 0);
                        dbobj.dbManager.AddParameters(1, "@ParaID", "0", "Input", 0);
                        dbobj.dbManager.AddParameters(2, "@ParaNm", "", "Input", 0);
                        dbobj.dbManager.AddParameters(3, "@ParaNomenclature", "", "Input", 0);
                        dbobj.dbManager.AddParameters(4, "@ParaDescription", "", "Input", 0);
                        dbobj.dbManager.AddParameters(5, "@TestTypeID", Convert.ToInt32(tnTestType.Value), "Input", 0);
                        dbobj.dbManager.AddParameters(6, "@Unit", "", "Input", 0);
                        dbobj.dbManager.AddParameters(7, "@ParaDataType", "", "Input", 0);
                        dbobj.dbManager.AddParameters(8, "@SetAsDefault", "0", "Input", 0);
                        dbobj.dbManager.AddParameters(9, "@ResultId", "inoutparam", "Output", 150);
                        dbobj.dbManager.AddParameters(10, "@OutParaID", "inoutparam", "Output", 150);
                        dbobj.dbManager.AddParameters(11, "@OutParaTable", "inoutparam", "Output", 150);
                        ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbTestParaMaster");
                        // The enclosing foreach keeps enumerating the rows it started with, so
                        // replacing ds1 here does not end the test-type loop.
                        ds1 = new DataSet();
                        dbobj.dbManager.Close();
                        dbobj.dbManager.Dispose();


                        foreach (DataRow dr1 in ds.Tables[0].Rows)
                        {
                            TreeNode tnParaList = new TreeNode();
                            tnParaList.Text = dr1["ParaNm"].ToString();
                            tnParaList.Value = dr1["ParaID"].ToString();
                            tnParaList.PopulateOnDemand = false;
                            tnParaList.ShowCheckBox = true;
                            tnParaList.SelectAction = TreeNodeSelectAction.SelectExpand;
                            if (!tnTestType.ChildNodes.Contains(tnParaList))
                            {
                                tnTestType.ChildNodes.Add(tnParaList);
                            }
                        }



                        node.ChildNodes.Add(tnTestType);

                        // Both checks run once per test type. Without them, the same category node
                        // and tree would be added once for every type.
                        if (!arrParaList.Contains(node))
                        {
                            arrParaList.Add(node);
                        }

                        if (!arrTreeView.Contains(trv))
                        {
                            arrTreeView.Add(trv);
                        }

                        //coding for test category quantity
                        dbobj.dbManager.Open();
                        dbobj.dbManager.CreateParameters(8);
                        // Flag 7 on sp_tbTestCategory returns a single count for this category,
                        // which is used as the quantity. It is re-queried for each test type, with
                        // the same result each time.
                        dbobj.dbManager.AddParameters(0, "@flag", 7, "Input", 0);
                        dbobj.dbManager.AddParameters(1, "@TestCatId", value, "Input", 0);
                        dbobj.dbManager.AddParameters(2, "@TestCatNm", "temp", "Input", 0);
                        dbobj.dbManager.AddParameters(3, "@TestCatDescription", 0, "Input", 0);
                        dbobj.dbManager.AddParameters(4, "@Quantity", 0, "Input", 0);
                        dbobj.dbManager.AddParameters(5, "@ResultId", "inoutparam", "Output", 150);
                        dbobj.dbManager.AddParameters(6, "@OutParaID", "inoutparam", "Output", 150);
                        dbobj.dbManager.AddParameters(7, "@OutParaTable", "inoutparam", "Output", 150);
                        cnt = Convert.ToInt32(dbobj.dbManager.ExecuteScalar(CommandType.StoredProcedure, "sp_tbTestCategory"));
                        dbobj.dbManager.Close();
                        dbobj.dbManager.Dispose();

                        // A count of 1 locks the text box at "1". Above 1, the text box is enabled
                        // for entry. A count of 0, including a DBNull result, leaves the text box
                        // and trNodeEx.Value untouched.
                        if (cnt != 0)
                        {
                            if (cnt == 1)
                            {
                                txt.Enabled = false;
                                txt.Text = "1";
                                trNodeEx.Value = cnt.ToString();
                            }
                            else
                            {
                                txt.Enabled = true;
                                trNodeEx.Value = cnt.ToString();
                            }
                        }


                        tdTestQty.InnerText = "Quantity";
                        tdTestQty_txt.Controls.Add(txt);
                        trTestQty.Controls.Add(tdTestQty);
                        trTestQty.Controls.Add(tdTestQty_txt);
                        tabTestQty.Controls.Add(trTestQty);

                        // The quantity table is placed above the tree inside the category's panel,
                        // and the panel goes into the category's cell in paralist_row.
                        pn.Controls.Add(tabTestQty);
                        pn.Controls.Add(trv);

                        paralist_td.VAlign = "top";
                        paralist_td.Controls.Add(pn);
                        trv.Style.Add("text-align", "left");
                        paralist_row.Controls.Add(paralist_td);
                    }

                    // main_table, with its two rows, is attached to divtree from inside the
                    // category loop.
                    main_table.Controls.Add(category_id_row);
                    main_table.Controls.Add(paralist_row);
                    divtree.Controls.Add(main_table);
                }
            }
        }
    }

    

    /// <summary>
    /// Copies arrTreeView so the walk works on a snapshot. For each tree it reads the TreeNodeEx at
    /// index 0 and the category node at index 1; the cast throws InvalidCastException if that order
    /// ever changes.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        ArrayList arrList = new ArrayList();
        arrList.AddRange(arrTreeView.ToArray());
        if (arrList.Count > 0)
        {
            for (int i = 0; i < arrList.Count; i++)
            {
                TreeView trv1 = (TreeView)arrList[i];
                TreeNodeEx trNodeEx = (TreeNodeEx)trv1.Nodes[0];
                TreeNode node = trv1.Nodes[1];
                Convert.ToInt32(node.Value);
            }
        }
    }

    /// <summary>
    /// A tree node that writes a "Quantity" label and a text box with ID "txtQuantity" straight to
    /// the output after its own text. It then lets the base class finish the node. These two
    /// controls are rendered directly to the writer and are never added to the page's control tree.
    /// </summary>
    public class TreeNodeEx : TreeNode
    { 
        protected override void RenderPostText (System.Web.UI.HtmlTextWriter writer)
        {
            Label lbl = new Label();
            TextBox txt = new TextBox();
            txt.ID = "txtQuantity";
            lbl.Text = "Quantity";
            
            lbl.RenderControl(writer);
            txt.RenderControl(writer); 
            
            // Called last, so the label and text box appear before whatever the base class writes
            // after the node text.
            base.RenderPostText(writer);
        }
    }
}
