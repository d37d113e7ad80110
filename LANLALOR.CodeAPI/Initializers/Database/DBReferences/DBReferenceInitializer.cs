/*
 * Builds an in-memory tree of lookup data from an XML description of database tables. Initialize
 * parses the XML and, for each top-level ReferenceItem element, selects the rows of the named
 * table, optionally filtered and ordered. It turns each row into a ReferenceItem and registers one
 * root item per element with the References object. When an element has nested elements,
 * GetReferenceItem runs for each row: it queries the child table for rows whose bound column
 * equals that row's value and recurses, so each nesting level issues one query per parent row.
 * Every query uses the caller's connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using LANLALOR.CodeAPI.References;
using System.Xml;

namespace LANLALOR.CodeAPI.Initializers.Database.DBReferences
{
    public class DBReferenceInitializer
    {

		/// <summary>
		/// Each element names a table, the reference name, the value, display and description
		/// columns, a filter, an order and, for nested elements, the column that binds child rows
		/// to the parent row's value. KatoCountries holds KatoObl, which holds KatoRegions; the
		/// three Oked levels read the same table and differ only in how rows are bound to a parent.
		/// </summary>
		private static string xmlSchema = @"<References>
                <ReferenceItem Table='tbRef_Kfs' ReferenceName='KFS' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='' />
                <ReferenceItem Table='tbRef_Opf' ReferenceName='OPF' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='' />
                <ReferenceItem Table='tbRef_OrderStatus' ReferenceName='OrderStatus' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table='tbRef_OrderTypes' ReferenceName='OrderTypes' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table='tbRef_Registrators' ReferenceName='Registrators' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table='tbRef_ObjectStatus' ReferenceName='ObjectStatus' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''>
                    <ReferenceItem Table='tbRef_ObjectBlock' ReferenceName='ObjectBlock' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='flParentID'/>
                </ReferenceItem>
                <ReferenceItem Table='tbRef_KatoCountries' ReferenceName='KatoCountries' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''>
                    <ReferenceItem Table='tbRef_KatoObl' ReferenceName='KatoObl' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='flParentID'>
                        <ReferenceItem Table='tbRef_KatoRegions' ReferenceName='KatoRegions' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='flParentID'/>
                    </ReferenceItem>
                </ReferenceItem>
                <ReferenceItem Table='tbRef_Oked' ReferenceName='OkedDirections' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''>
                    <ReferenceItem Table='tbRef_Oked' ReferenceName='OkedGroups' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='flParentID'>
                        <ReferenceItem Table='tbRef_Oked' ReferenceName='OkedDetails' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='flParentID'/>
                    </ReferenceItem>
                </ReferenceItem>
                <ReferenceItem Table = 'tbRef_OrderSaleTypes' ReferenceName = 'OrderSaleTypes' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table = 'tbRef_OrderArestTypes' ReferenceName = 'OrderArestTypes' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table = 'tbRef_Prop_GosTakeReasons' ReferenceName = 'Prop_GosTakeReasons' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table = 'tbRef_Prop_RegDocTypes' ReferenceName = 'Prop_RegDocTypes' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table = 'tbRef_Prop_RightCode' ReferenceName = 'Prop_RightCode' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table='tbRef_Prop_Status' ReferenceName='Prop_Status' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''>
                    <ReferenceItem Table='tbRef_Prop_Block' ReferenceName='Prop_Block' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn='flParentID'/>
                </ReferenceItem>
                <ReferenceItem Table = 'tbRef_Prop_BuildingFond' ReferenceName = 'Prop_BuildingFond' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
                <ReferenceItem Table = 'tbRef_Prop_BuildingMaterials' ReferenceName = 'Prop_BuildingMaterials' DisplayMember = 'flRu' ValueMember='flID' DescriptionMember='' Filter = '' OrderBy = '' BindedColumn=''/>
            </References>"; 

        /// <summary>
        /// Every element must carry all the attributes read here; for an absent one the Attributes
        /// indexer returns null and reading Value throws.
        /// </summary>
        public static void Initialize(string xmlRefSchema, References.References initedReference, SqlConnection connection)
        {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(xmlRefSchema);
            // The first child of the document is taken as the root, so an XML declaration or
            // comment placed before the root element would be used in its place.
            XmlNodeList nodeList = xmlDoc.ChildNodes[0].ChildNodes;
            
            for (int i = 0; i < nodeList.Count; i++)
            {
                ReferenceItem referenceItem = new ReferenceItem();

                // The root item holds the reference name as Value and the table name as Text;
                // Level -1 marks it as the container above the data rows.
                referenceItem.Value = nodeList[i].Attributes["ReferenceName"].Value;
                referenceItem.Text = nodeList[i].Attributes["Table"].Value;
                referenceItem.Level = -1;

                // Example: Table 'tbRef_Kfs' with empty Filter and OrderBy gives "SELECT * FROM
                // tbRef_Kfs"; a Filter of "x=1" and an OrderBy of "flRu" would give "SELECT * FROM
                // tbRef_Kfs WHERE x=1 ORDER BY flRu". Both attributes are inserted as raw SQL
                // text.
                string sql = "SELECT * FROM " + nodeList[i].Attributes["Table"].Value;
                if (!String.IsNullOrEmpty(nodeList[i].Attributes["Filter"].Value))
                {
                    sql += " WHERE " + nodeList[i].Attributes["Filter"].Value;
                }
				if (!String.IsNullOrEmpty(nodeList[i].Attributes["OrderBy"].Value))
				{
					sql += " ORDER BY " + nodeList[i].Attributes["OrderBy"].Value;
				}

                DataTable dt = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = new SqlCommand(sql, connection);
                // Loads every matching row into memory before any item is built.
                da.Fill(dt);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    string valueMember = nodeList[i].Attributes["ValueMember"].Value;
                    string displayMember = nodeList[i].Attributes["DisplayMember"].Value;

                    ReferenceItem refItem = new ReferenceItem();
                    // String keys are trimmed, so space-padded char columns compare cleanly; other
                    // types, such as integer IDs, are stored as the boxed database value, and a
                    // NULL key stays DBNull.Value.
                    if (dt.Rows[j][valueMember] is string)
                        refItem.Value = dt.Rows[j][valueMember].ToString().Trim();
                    else
                        refItem.Value = dt.Rows[j][valueMember];
                    // A NULL display value becomes an empty string, because DBNull.ToString
                    // returns "".
                    refItem.Text = dt.Rows[j][displayMember].ToString().Trim();

					if (!String.IsNullOrEmpty(nodeList[i].Attributes["DescriptionMember"].Value))
					{
						refItem.Description = dt.Rows[j][nodeList[i].Attributes["DescriptionMember"].Value].ToString().Trim();
					}

					// Children are loaded for each row before the row is added, using its Value as
					// the parent key; a table with N rows and one nested element costs N extra
					// queries.
					if (nodeList[i].ChildNodes.Count > 0)
					{
						GetReferenceItem(nodeList[i].ChildNodes, refItem, connection);
					}

                    referenceItem.Items.Add(refItem);
                }

                initedReference.RegisterReference(referenceItem);
            }
        }

        /// <summary>
        /// Loads, for each child element, the rows bound to parentItem.Value and adds them under
        /// it, recursing for deeper nesting. Filter and OrderBy are not read here, so child rows
        /// arrive in whatever order the database returns them.
        /// </summary>
        public static void GetReferenceItem(XmlNodeList childNodes, ReferenceItem parentItem, SqlConnection connection)
        {
            for (int i = 0; i < childNodes.Count; i++)
            {
                string valueMember = childNodes[i].Attributes["ValueMember"].Value;
                string displayMember = childNodes[i].Attributes["DisplayMember"].Value;
                
                DataTable dt = new DataTable();
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = new SqlCommand();
                da.SelectCommand.Connection = connection;
                // Example: for KatoObl under a country whose Value is 5, this runs "SELECT * FROM
                // tbRef_KatoObl WHERE flParentID = @flParentID" with the parameter set to 5. The
                // table and column names are concatenated in; only the parent value is passed as a
                // parameter.
                da.SelectCommand.CommandText = "SELECT * FROM " + childNodes[i].Attributes["Table"].Value + 
                    " WHERE " + childNodes[i].Attributes["BindedColumn"].Value + " = @flParentID";
                // AddWithValue infers the SQL type from the runtime type of the parent's Value, so
                // an int key binds as int and a trimmed string key as nvarchar.
                da.SelectCommand.Parameters.AddWithValue("@flParentID", parentItem.Value);
                da.Fill(dt);
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    ReferenceItem refItem = new ReferenceItem();
                    if (dt.Rows[j][valueMember] is string)
                        refItem.Value = dt.Rows[j][valueMember].ToString().Trim();
                    else
                        refItem.Value = dt.Rows[j][valueMember];
                    refItem.Text = dt.Rows[j][displayMember].ToString().Trim();

                    if (!String.IsNullOrEmpty(childNodes[i].Attributes["DescriptionMember"].Value))
                    {
                        refItem.Description = dt.Rows[j][childNodes[i].Attributes["DescriptionMember"].Value].ToString().Trim();
                    }
                    // Level counts down from the parent: a parent at Level 0 gives children Level
                    // 1 and grandchildren Level 2.
                    refItem.Parent = parentItem;
                    refItem.Level = parentItem.Level + 1;

                    if (childNodes[i].ChildNodes.Count > 0)
                    {
                        GetReferenceItem(childNodes[i].ChildNodes, refItem, connection);
                    }

                    // A child is attached only after its own subtree has been loaded.
                    parentItem.Items.Add(refItem);
                }
            }
        }
    }
}
