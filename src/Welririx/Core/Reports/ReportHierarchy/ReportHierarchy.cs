/*
 * Builds an in-memory tree of report items from the reports configuration and keeps that tree and
 * the configuration in step as reports and pages are added or removed. ReportHierarchyRepository
 * walks the configuration and creates a root, a general group, a dashboard group and a Welririx
 * group, whose pages sit under family nodes built from each page's menu ancestry. Each node it
 * creates is added both to its parent's Items and to a flat list, and lookups scan that flat list
 * by exact Id. ReportHierarchyService builds the tree once, keeps the flat list and root, and uses
 * a new repository for each lookup or change. A parent's checked state is worked out from its
 * children, and visibility changes on reports are written back to the report configuration's Show
 * flag.
 */
namespace Welririx.Core.Reports.ReportHierarchy {
		using System;
		using System.Collections.Generic;
		using System.Linq;
		using System.Text;
		using Welririx.UI.Web.Controls;
		
		
		/// <summary>
		/// One node of the report tree; the repository sets its type, Id, ConfigKey and parent
		/// link, and a parent's check state is derived from its children.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Id = {Id}, Display = {DisplayText}")]
		public class ReportHierarchyItem {
				
				/// <summary>
				/// Holds the explicitly set state. For an item with children, the State getter
				/// overwrites it on every read, so only leaves keep what was set.
				/// </summary>
				private Welririx.UI.Web.Controls.TreeCheckedState _state;

				/// <summary>
				/// Root, Group, Family, Page or Report as assigned by the repository; GetConfig
				/// chooses its lookup from this value and throws for the root type.
				/// </summary>
				public ItemTypes ItemType {
						get;
						set;
				}

				/// <summary>
				/// Path-style key built from the parent's Id, e.g. "Reports.GeneralReports#R1" for
				/// a report; Find matches it exactly and returns the first hit, so distinct nodes
				/// need distinct Ids.
				/// </summary>
				public string Id {
						get;
						set;
				}
				/// <summary>
				/// "moniker:pageName" for pages and families, the bare report id for reports, and
				/// "general:general" or "dboard:dboard" for those groups; GetConfig splits it on
				/// ':'. Empty by default, as on the root and the Welririx group.
				/// </summary>
				public string ConfigKey {
						get;
						set;
				}
				public string DisplayText {
						get;
						set;
				}
				/// <summary>
				/// Null only on the root; Remove and RemoveReport read it, so a null parent makes
				/// those calls throw.
				/// </summary>
				public ReportHierarchyItem Parent {
						get;
						set;
				}
				/// <summary>
				/// Child nodes in insertion order; the constructor starts it empty, so it is never
				/// null for items made here.
				/// </summary>
				public System.Collections.Generic.IList<ReportHierarchyItem> Items {
						get;
						set;
				}

				/// <summary>
				/// Derived recursively from the children when there are any. Example: children
				/// Checked, Checked, Unchecked give counts 2, 1, 0, so neither "all checked" nor
				/// "all unchecked" holds and the result is Unknown. Each read also stores the
				/// result in _state.
				/// </summary>
				public Welririx.UI.Web.Controls.TreeCheckedState State {
						get {
								if (this.Items.Count > 0) {
										int checkedCount = 0;
										int uncheckedCount = 0;
										int unknownCount = 0;
										foreach (Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem item in this.Items) {
												if ((item.State == Welririx.UI.Web.Controls.TreeCheckedState.Checked)) {
														checkedCount++;
														continue;
												}
												if ((item.State == Welririx.UI.Web.Controls.TreeCheckedState.Unchecked)) {
														uncheckedCount++;
														continue;
												}
												if ((item.State == Welririx.UI.Web.Controls.TreeCheckedState.Unknown)) {
														unknownCount++;
														continue;
												}
										}
										if ((unknownCount > 0)) {
												// Any unknown value results in unknown parent
												this._state = Welririx.UI.Web.Controls.TreeCheckedState.Unknown;
												return this._state;
										}
										// All children checked means the parent counts as checked.
										if ((checkedCount == this.Items.Count)) {
												this._state = Welririx.UI.Web.Controls.TreeCheckedState.Checked;
												return this._state;
										}
										if ((uncheckedCount == this.Items.Count)) {
												this._state = Welririx.UI.Web.Controls.TreeCheckedState.Unchecked;
												return this._state;
										}
										// Mixed checked and unchecked children also give Unknown,
										// the partly-checked case.
										this._state = Welririx.UI.Web.Controls.TreeCheckedState.Unknown;
								}
								// Leaves return the stored value unchanged; for parents this is
								// the value just derived above.
								return this._state;
						}
						set {
								this._state = value;
						}
				}

				/// <summary>
				/// Set true on the Welririx group and on every report by CreateReport; the general
				/// and dashboard groups keep the false default.
				/// </summary>
				public bool HasCheckBox {
						get;
						set;
				}

				/// <summary>
				/// Cleared for every item by ResetExpanded in the service.
				/// </summary>
				public bool HasExpanded {
						get;
						set;
				}

				public bool IsInitiallyExpanded {
						get;
						set;
				}

				/// <summary>
				/// State is set through its setter here; with no children yet, that simply stores
				/// the default in _state.
				/// </summary>
				public ReportHierarchyItem() {
						this.Items = new System.Collections.Generic.List<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem>();
						this.ConfigKey = "";
						this.HasCheckBox = false;
						this.State = default(Welririx.UI.Web.Controls.TreeCheckedState);
						this.IsInitiallyExpanded = false;
						this.HasExpanded = false;
				}
		}
}
namespace Welririx.Core.Reports.ReportHierarchy {
		
		using System;
		using System.Collections.Generic;
		using System.Linq;
		using System.Text;
		using Welririx.UI.Web.Controls;
		using Welririx.Core.AccessControl;
		using Welririx.Core.ConfigurationNew.Derived.Reports;
		using Welririx.Core.ConfigurationNew;
		
		
		/// <summary>
		/// Creates hierarchy nodes from the reports configuration into an items list the caller
		/// owns and passes in; it holds only the configuration and the current user, so a fresh
		/// instance works on the same list.
		/// </summary>
		public class ReportHierarchyRepository {
				
				/// <summary>
				/// Consulted only to check server licenses when Welririx pages are added.
				/// </summary>
				private IAccessUser _currentUser;

				private Welririx.Core.ConfigurationNew.Derived.Reports.ReportsConfigElement Config {
						get;
						set;
				}

				/// <summary>
				/// Keeps config.Config, the element that GetGeneralReports, GetDashboardReports and
				/// Pages are read from.
				/// </summary>
				public ReportHierarchyRepository(Welririx.Core.ConfigurationNew.Derived.Reports.ReportsConfig config, IAccessUser currentUser) {
						this.Config = config.Config;
						this._currentUser = currentUser;
				}

				/// <summary>
				/// Returns the root and fills the flat list through the out parameter. Each group
				/// is added to the list after its own children, so the list is not in parent-first
				/// order; callers search it by Id rather than by position.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem Generate(out System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items) {
						items = new System.Collections.Generic.List<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem>();
						// Root
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem root = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem() {
								ItemType = ItemTypes.Root,
								Parent = null,
								Id = "Reports",
						};
						items.Add(root);
						// General Reports
						AddGeneralReports(root, items);
						// Dashboard Reports
						AddDashboardReports(root, items);
						// Dorveren Reports
						AddWelririxReports(root, items);
						return root;
				}

				/// <summary>
				/// The group node has no checkbox, but its reports are created with hasCheckBox
				/// true, so each report's state mirrors its Show flag.
				/// </summary>
				private void AddGeneralReports(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem root, System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items) {
						Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement page = Config.GetGeneralReports();
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem generalReports = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem() {
								Id = "Reports.GeneralReports",
								ConfigKey = "general:general",
								DisplayText = "General Reports",
								Parent = root,
								ItemType = ItemTypes.Group,
						};
						foreach (Welririx.Core.ConfigurationNew.Derived.Reports.ReportConfigElement report in page.Reports) {
								CreateReport(items, generalReports, report, true);
						}
						root.Items.Add(generalReports);
						items.Add(generalReports);
				}

				private void AddDashboardReports(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem root, System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items) {
						Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement page = Config.GetDashboardReports();
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem dashboardReports = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem() {
								Id = "Reports.DashboardReports",
								ConfigKey = "dboard:dboard",
								DisplayText = "Dashboard Reports",
								Parent = root,
								ItemType = ItemTypes.Group,
						};
						foreach (Welririx.Core.ConfigurationNew.Derived.Reports.ReportConfigElement report in page.Reports) {
								CreateReport(items, dashboardReports, report, true);
						}
						root.Items.Add(dashboardReports);
						items.Add(dashboardReports);
				}

				/// <summary>
				/// Walks every configured page and skips the general and dashboard pages. It also
				/// skips pages whose license the user lacks, and places the rest under family nodes
				/// that follow their menu ancestry.
				/// </summary>
				private void AddWelririxReports(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem root, System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem welririxReports = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem() {
								Id = "Reports.WelririxReports",
								DisplayText = "Dorveren Reports",
								Parent = root,
								ItemType = ItemTypes.Group,
								HasCheckBox = true,
						};
						System.Collections.Generic.List<Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement> pagesWithoutFamily = new System.Collections.Generic.List<Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement>();
						foreach (Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement page in Config.Pages) {
								if (this.IsWelririxReportPage(page)) {
										// A page with no license name is always included;
										// otherwise the current user must hold that server
										// license.
										if ((string.IsNullOrEmpty(page.License) || _currentUser.HasPurchasedServerLicense(page.License))) {
												// Pages without ancestry are left out of the tree
												// and reported in one log entry after the loop.
												if ((page.MenuAncestry == null)) {
														pagesWithoutFamily.Add(page);
														continue;
												}
												// The family chain is made first so the page node
												// can be keyed under the deepest family; a second
												// page with the same ancestry and title reuses the
												// same page node, and its reports are added there
												// too.
												Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem family = this.CreateOrGetFamilyItem(items, page, welririxReports, true);
												Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem pageItem = this.CreateOrGetPage(items, page, family, true);

                        foreach (ReportConfigElement report in page.Reports) {
                            CreateReport(items, pageItem, report, true);
                        }
												continue;
										}
										continue;
								}
						}
						// Each skipped page appears as one "moniker:pageName" line, for example
						// "sales:Summary"; the entry is logged with code -1 as an error, and the
						// tree is still returned without those pages.
						if ((pagesWithoutFamily.Count > 0)) {
								System.Text.StringBuilder sb = new System.Text.StringBuilder();
								foreach (Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement page in pagesWithoutFamily) {
										sb.AppendLine(string.Format("{0}:{1}", page.AppletMoniker, page.PageName));
								}
								Welririx.Core.AppRuntime.ServerApplication.LogEntry("Reports", new Result(-1, ResultSeverity.Error, ("The following pages could not be loaded because the pages cannot be mapped to a product family structure." + ("\r\n\r\n" + sb.ToString()))));
						}
						root.Items.Add(welririxReports);
						items.Add(welririxReports);
				}

				/// <summary>
				/// Builds the Id as parent Id, '#' and report id, e.g. "Reports.GeneralReports#R1".
				/// It attaches the node to the parent and the flat list and returns it. With
				/// hasCheckBox false the state is the enum default instead of coming from Show.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem CreateReport(System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items, Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parent, Welririx.Core.ConfigurationNew.Derived.Reports.ReportConfigElement reportConfig, bool hasCheckBox) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem report = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem(){
						    Id = (parent.Id + ("#" + reportConfig.ReportId)),
						    ConfigKey = reportConfig.ReportId,
						    DisplayText = reportConfig.DisplayText,
						    Parent = parent,
						    ItemType = ItemTypes.Report,
                            HasCheckBox = true
						};
						if (hasCheckBox) {
								report.State = (reportConfig.Show ? TreeCheckedState.Checked : TreeCheckedState.Unchecked);
						}
						else {
								report.State = default(TreeCheckedState);
						}
						parent.Items.Add(report);
						items.Add(report);
						return report;
				}

				/// <summary>
				/// Looks the page up as parent Id plus "." plus page title, e.g.
				/// "Reports.WelririxReports.A.Sales", and creates it only when missing. Its
				/// ConfigKey "moniker:pageName" is what GetConfig later uses to find the page
				/// configuration.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem CreateOrGetPage(System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items, Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig, Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parent, bool hasCheckbox) {
						string id = parent.Id + "." + pageConfig.PageTitle;
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem page = this.Find(items, id);
						if ((page == null)) {
								page = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem(){
								    Parent = parent,
								    Id = id,	
								    ConfigKey = pageConfig.AppletMoniker + ":" + pageConfig.PageName,
								    ItemType = ItemTypes.Page,
								    DisplayText = pageConfig.PageTitle,
								    HasCheckBox = hasCheckbox
								};
								parent.Items.Add(page);
								items.Add(page);
						}
						return page;
				}

				/// <summary>
				/// Returns the deepest family node for the page, or the given parent when the
				/// ancestry is empty. It reads MenuAncestry.Length, so the page must have a
				/// non-null ancestry. New family nodes take their ConfigKey from the page that
				/// first creates them.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem CreateOrGetFamilyItem(System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items, Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig, Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parent, bool hasCheckbox) {
						string[] ancestry = new string[pageConfig.MenuAncestry.Length];
						// Array.Reverse works in place, so reversing a copy leaves the
						// configuration's array in its original order.
						pageConfig.MenuAncestry.CopyTo(ancestry, 0);
						// Reverse so that the deepest ancestor is first.
						Array.Reverse(ancestry);
						string id = parent.Id;
						// Create or get any family item needed.
						foreach (string family in ancestry) {
								// Ids build up one segment per level, e.g. with ancestry {"B","A"}
								// under "Reports.WelririxReports" they become
								// "...WelririxReports.A", then "...WelririxReports.A.B". Pages with
								// the same ancestry reuse the same family nodes.
								id = id + "." + family;
								Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem currentItem = this.Find(items, id);
								if (currentItem != null) {
										parent = currentItem;
								}
                else {
										Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem createdItem = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem(){Parent = parent, Id = id,	ConfigKey = pageConfig.AppletMoniker + ":" + pageConfig.PageName,ItemType = ItemTypes.Family, DisplayText = family, HasCheckBox = hasCheckbox};
										parent.Items.Add(createdItem);
										items.Add(createdItem);
										parent = createdItem;
								}
						}
						return parent;
				}

				/// <summary>
				/// Linear scan of the flat list that returns null when no Id matches; every
				/// create-or-get call pays this cost.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem Find(System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items, string id) {
						return items.Where((Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem item) => {
                    return item.Id == id;
                }
            ).FirstOrDefault();
				}

				/// <summary>
				/// Any moniker other than "dboard" and "general", including null, counts as a
				/// Welririx page.
				/// </summary>
				private bool IsWelririxReportPage(Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig) {
						return ((pageConfig.AppletMoniker != "dboard") && (pageConfig.AppletMoniker != "general"));
				}

				/// <summary>
				/// Detaches only the node itself from its parent and the flat list. Any descendants
				/// stay in the flat list, and a missing id or the root makes the Parent access
				/// throw.
				/// </summary>
				public void Remove(System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items, string id) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem report = this.Find(items, id);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parentReportHierarchy = report.Parent;
						parentReportHierarchy.Items.Remove(report);
						items.Remove(report);
				}
		}
}
namespace Welririx.Core.Reports.ReportHierarchy {
		
		using System;
		using System.Collections.Generic;
		using System.Linq;
		using System.Text;
		using Welririx.UI.Web.Controls;
		using Welririx.Core.AccessControl;
		using Welririx.Core.ConfigurationNew.Derived.Reports;
		
		
		/// <summary>
		/// Holds one built report tree and its flat list. It changes the configuration and the tree
		/// together, and each Id it accepts must be present in Items, since Find's null result is
		/// not checked before use.
		/// </summary>
		public class ReportHierarchyService {
				
				/// <summary>
				/// These Ids must equal the literals the repository assigns, since lookups and
				/// GetConfig compare them exactly.
				/// </summary>
				internal const string RootId = "Reports";

				internal const string WelririxReportsId = "Reports.WelririxReports";

				internal const string GeneralReportsId = "Reports.GeneralReports";

				internal const string DashboardReportsId = "Reports.DashboardReports";

				private IAccessUser _currentUser;

				private Welririx.Core.ConfigurationNew.Derived.Reports.ReportsConfig Configuration {
						get;
						set;
				}

				public System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> Items {
						get;
						set;
				}

				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem Root {
						get;
						set;
				}

				/// <summary>
				/// Builds the whole tree at once; later changes to the configuration made outside
				/// this service are not reflected in Items.
				/// </summary>
				public ReportHierarchyService(Welririx.Core.ConfigurationNew.Derived.Reports.ReportsConfig configuration, IAccessUser currentUser) {
						this.Configuration = configuration;
						_currentUser = currentUser;
						System.Collections.Generic.IList<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> items;
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository repository = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository(this.Configuration, _currentUser);
						this.Root = repository.Generate(out items);
						this.Items = items;
				}

				/// <summary>
				/// Returns null when the id is not in the flat list.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem Find(string id) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository repository = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository(this.Configuration, _currentUser);
						return repository.Find(this.Items, id);
				}

				public bool Exist(string id) {
						return (this.Find(id) != null);
				}

				public bool Exist(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem item) {
						return this.Exist(item.Id);
				}

				/// <summary>
				/// An unknown id gives a null item, and reading its ItemType then throws.
				/// </summary>
				public T GetConfig<T>(string id) where T : class {
						return this.GetConfig<T>(this.Find(id));
				}

				/// <summary>
				/// Families and pages resolve to their page config, reports resolve through their
				/// parent page's key, and only the general and dashboard groups resolve to config.
				/// The root, the Welririx group and any other group throw. If T does not match the
				/// element returned, the result is null rather than an exception.
				/// </summary>
				public T GetConfig<T>(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem item) where T : class {
						T config = default(T);
						string appletMoniker = "";
						string pageName = "";
            switch (item.ItemType) {
                case Welririx.Core.Reports.ReportHierarchy.ItemTypes.Family:
                case Welririx.Core.Reports.ReportHierarchy.ItemTypes.Page:
                    // "sales:Summary" splits into moniker "sales" and page "Summary"; a key with
                    // no ':' makes index 1 throw.
                    appletMoniker = item.ConfigKey.Split(':')[0];
                    pageName = item.ConfigKey.Split(':')[1];
                    config = (this.Configuration.Config.GetPage(appletMoniker, pageName) as T);
                    break;
                // A report's own key is only its report id, so its page is found through the
                // parent's "moniker:pageName" key, which also covers reports under the general and
                // dashboard groups.
                case Welririx.Core.Reports.ReportHierarchy.ItemTypes.Report:
                    Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parent = item.Parent;
                    appletMoniker = parent.ConfigKey.Split(':')[0];
                    pageName = parent.ConfigKey.Split(':')[1];
                    Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig = this.Configuration.Config.GetPage(appletMoniker, pageName);
                    config = (pageConfig.GetReport(item.ConfigKey) as T);
                    break;
                case Welririx.Core.Reports.ReportHierarchy.ItemTypes.Group:
                    if ((item.Id == GeneralReportsId)) {
                        config = (this.Configuration.Config.GetGeneralReports() as T);
                        break;
                    }
                    if ((item.Id == DashboardReportsId)) {
                        config = (this.Configuration.Config.GetDashboardReports() as T);
                        break;
                    }
                    throw new System.NotSupportedException(string.Format("\'{0}\' is not a supported group id.", item.Id));
                default:
                    throw new System.NotSupportedException(string.Format("\'{0}\' is not a supported item type.", item.ItemType));
            }
						return config;
				}

				/// <summary>
				/// Adds a page and a "New Report" with Show true to the configuration, then mirrors
				/// them into the tree under the Welririx group. The new page's MenuAncestry must be
				/// set because CreateOrGetFamilyItem reads its length. No license check is made
				/// here.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem AddPageAndReport(string appletMoniker, string pageName) {
						Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig = this.Configuration.Config.AddPage(appletMoniker, pageName);
						Welririx.Core.ConfigurationNew.Derived.Reports.ReportConfigElement reportConfig = pageConfig.AddNewReport(Welririx.Core.ConfigurationNew.Derived.Reports.ReportType.DorverenReport, "New Report");
						reportConfig.Show = true;
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository repository = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository(this.Configuration, _currentUser);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem family = repository.CreateOrGetFamilyItem(this.Items, pageConfig, this.Find(WelririxReportsId), true);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem page = repository.CreateOrGetPage(this.Items, pageConfig, family, family.HasCheckBox);
						// The page and report inherit the family's checkbox setting. Under the
						// Welririx group that setting is true.
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem report = repository.CreateReport(this.Items, page, reportConfig, family.HasCheckBox);
						return report;
				}

				/// <summary>
				/// The page item must resolve through GetConfig to a page configuration; the new
				/// report shows by default and is appended after the page's existing children.
				/// </summary>
				public Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem AddReport(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem page) {
						Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig = this.GetConfig<Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement>(page);
						Welririx.Core.ConfigurationNew.Derived.Reports.ReportConfigElement reportConfig = pageConfig.AddNewReport(Welririx.Core.ConfigurationNew.Derived.Reports.ReportType.DorverenReport, "New Report");
						reportConfig.Show = true;
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository repository = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository(this.Configuration, _currentUser);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem report = repository.CreateReport(this.Items, page, reportConfig, true);
						return report;
				}

				public void RemoveReport(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem report) {
						this.RemoveReport(report.Id);
				}

				/// <summary>
				/// Deletes from the configuration first, using the parent's page configuration and
				/// the report's key, then removes the node from the tree and flat list.
				/// </summary>
				public void RemoveReport(string id) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem item = this.Find(id);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parentItem = item.Parent;
						Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig = this.GetConfig<Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement>(parentItem);
						pageConfig.DeleteReport(item.ConfigKey);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository repository = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository(this.Configuration, _currentUser);
						repository.Remove(this.Items, id);
				}

				/// <summary>
				/// Removes each child report from configuration and tree, then deletes the page
				/// configuration and finally the page node; family nodes left without pages remain
				/// in the tree.
				/// </summary>
				public void RemovePage(string id) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem pageItem = this.Find(id);
						// Remove children if exists.
						System.Collections.Generic.List<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem> children = new System.Collections.Generic.List<Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem>();
						// The children are copied first because RemoveReport removes from
						// pageItem.Items, and changing a List while enumerating it throws.
						foreach (Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem child in pageItem.Items) {
								children.Add(child);
						}
						foreach (Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem child in children) {
								this.RemoveReport(child);
						}
						// The page configuration must be read before the node is removed, since
						// GetConfig needs the item's ConfigKey.
						Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement pageConfig = this.GetConfig<Welririx.Core.ConfigurationNew.Derived.Reports.PageConfigElement>(pageItem);
						this.Configuration.Config.DeletePage(pageConfig.AppletMoniker, pageConfig.PageName);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository repository = new Welririx.Core.Reports.ReportHierarchy.ReportHierarchyRepository(this.Configuration, _currentUser);
						repository.Remove(this.Items, id);
				}

				/// <summary>
				/// Changes only the tree and flat list and leaves the configuration as it is;
				/// descendants of the node stay in the flat list.
				/// </summary>
				public void RemoveFromCache(string id) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem report = this.Find(id);
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parentReportHierarchy = report.Parent;
						parentReportHierarchy.Items.Remove(report);
						this.Items.Remove(report);
				}

				/// <summary>
				/// Covers every node in the flat list, not only those reachable from Root.
				/// </summary>
				public void ResetExpanded() {
						foreach (Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem item in this.Items) {
								item.HasExpanded = false;
						}
				}

				/// <summary>
				/// Applies newState to the node and all its descendants; for each report it sets
				/// Show to true only when newState is Checked, so Unknown hides the report.
				/// </summary>
				public void UpdateLeadNodesVisibility(string parentId, Welririx.UI.Web.Controls.TreeCheckedState newState) {
						Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem parent = this.Find(parentId);
						this.UpdateLeadNodesVisibility(parent, newState);
				}

				/// <summary>
				/// Parents with children recompute their state from the leaves on the next read, so
				/// the value stored on them here matters only for nodes without children.
				/// </summary>
				private void UpdateLeadNodesVisibility(Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem item, Welririx.UI.Web.Controls.TreeCheckedState newState) {
						item.State = newState;
						if ((item.ItemType == ItemTypes.Report)) {
								Welririx.Core.ConfigurationNew.Derived.Reports.ReportConfigElement reportConfig = this.GetConfig<Welririx.Core.ConfigurationNew.Derived.Reports.ReportConfigElement>(item);
								reportConfig.Show = (newState == TreeCheckedState.Checked);
								return;
						}
						foreach (Welririx.Core.Reports.ReportHierarchy.ReportHierarchyItem child in item.Items) {
								this.UpdateLeadNodesVisibility(child, newState);
						}
				}
		}
}
