/*
 * End-to-end tests that seed the LIMS MySQL tables directly, fetch FrmTreeView.aspx from a locally
 * running server, and check the rendered HTML with regular expressions. Load resets the data, and
 * Get fetches the page and asserts a success status.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MySqlConnector;
using Xunit;

public class FrmTreeViewTests
{
    const string PageUrl = "http://127.0.0.1:8080/FrmTreeView.aspx";

    HttpClient client = new HttpClient();

    void Load(string rows)
    {
        using (MySqlConnection con = new MySqlConnection("Server=localhost;Database=LIMS;User ID=lims;Password=lims"))
        {
            con.Open();
            // Clears all three tables before running the given inserts, so each test sees only its
            // own rows, and an empty string leaves the tables empty.
            new MySqlCommand("DELETE FROM tbTestCategory; DELETE FROM tbTestTypeMaster; DELETE FROM tbTestParaMaster; " + rows, con).ExecuteNonQuery();
        }
    }

    async Task<string> Get()
    {
        HttpResponseMessage response = await client.GetAsync(PageUrl);
        Assert.True(response.IsSuccessStatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task EachCategoryWithTestTypesGetsItsTreeAndQuantityBox()
    {
        Load("INSERT INTO tbTestCategory VALUES (1, 'Haematology', 1), (2, 'Bio Chemistry', 3), (3, 'Serology', 2);"
            + "INSERT INTO tbTestTypeMaster VALUES (10, 1, 'CBC'), (20, 2, 'Lipid Profile'), (21, 2, 'Liver Function');"
            + "INSERT INTO tbTestParaMaster VALUES (100, 10, 'Haemoglobin'), (200, 20, 'Cholesterol'), (201, 20, 'Triglycerides');");
        string html = await Get();

        // The category's third column is expected as the text of each tree's first node, so
        // Haematology shows 1 and Bio Chemistry shows 3.
        Assert.Matches("id=\"trv1_0_txt\"[^>]*>1</a><span>Quantity</span><input type=\"text\" name=\"txtQuantity\"", html);
        // Node names encode the path, so trv1_cs_1_0_0 is the first parameter under the first test
        // type in tree 1.
        Assert.Matches("trv1_cs_1\"[^>]*><a[^>]*>Haematology<(.|\\n)*trv1_cs_1_0\"[^>]*><a[^>]*>CBC<(.|\\n)*trv1_cs_1_0_0\"[^>]*><a[^>]*>Haemoglobin<", html);
        Assert.Matches("id=\"trv2_0_txt\"[^>]*>3</a><span>Quantity</span>", html);
        Assert.Matches("trv2_cs_1\"[^>]*><a[^>]*>Bio Chemistry<(.|\\n)*trv2_cs_1_0_1\"[^>]*><a[^>]*>Triglycerides<(.|\\n)*trv2_cs_1_1\"[^>]*><a[^>]*>Liver Function<", html);
        // The box name drops spaces and appends the category id, so Bio Chemistry becomes
        // txtBioChemistry_2. Haematology's box is expected to be prefilled and disabled.
        Assert.Matches("<input type=\"text\" value=\"1\" name=\"txtHaematology_1\" disabled=\"disabled\"", html);
        Assert.Matches("<input type=\"text\" name=\"txtBioChemistry_2\" id=\"txtBioChemistry_2\"", html);
        // Serology has no test types, so no third tree is expected.
        Assert.DoesNotContain("trv3", html);
    }

    [Fact]
    public async Task EmptyCatalogueShowsNoTree()
    {
        Load("");
        string html = await Get();

        Assert.Contains("name=\"btnAdd\" value=\"Add\"", html);
        Assert.DoesNotContain("trv", html);
    }

    [Fact]
    public async Task AddPostsBackKeepingChecksAndQuantities()
    {
        Load("INSERT INTO tbTestCategory VALUES (1, 'Haematology', 1), (2, 'Urine', 3);"
            + "INSERT INTO tbTestTypeMaster VALUES (10, 1, 'CBC'), (20, 2, 'Routine');"
            + "INSERT INTO tbTestParaMaster VALUES (100, 10, 'Haemoglobin'), (200, 20, 'Colour');");
        List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
        // Copies each hidden input from the rendered page so the post carries the page's own state
        // fields.
        foreach (Match m in Regex.Matches(await Get(), "type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
        {
            form.Add(new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value));
        }
        // Posting a checkbox name with "on" mirrors a browser submitting a ticked box.
        form.Add(new KeyValuePair<string, string>("trv2_cs_1_0_0", "on"));
        form.Add(new KeyValuePair<string, string>("txtUrine_2", "5"));
        form.Add(new KeyValuePair<string, string>("btnAdd", "Add"));

        HttpResponseMessage response = await client.PostAsync(PageUrl, new FormUrlEncodedContent(form));
        string html = await response.Content.ReadAsStringAsync();

        Assert.True(response.IsSuccessStatusCode, html);
        // Only the posted box should come back checked, and the typed quantity of 5 should be
        // echoed back.
        Assert.Contains("<input name=\"trv2_cs_1_0_0\" type=\"checkbox\" checked=\"checked\" />", html);
        Assert.Contains("<input name=\"trv1_cs_1_0_0\" type=\"checkbox\" />", html);
        Assert.Contains("value=\"5\" name=\"txtUrine_2\"", html);
    }
}
