/*
 * Builds and caches the lobby's display records for owned crews, ships, growth items and storage
 * items by joining server JSON from databox.Core.data with rows from local SQLite tables. Init
 * must run first: it stores the language used as a column name in the queries, fills the status
 * label table and subscribes to server data change messages. CreteAllData clears everything,
 * rebuilds all four lists and then sets isCreateData, so later change messages rebuild only the
 * affected list. ReleaseAllData clears the lists and stops those rebuilds, and the Get methods
 * look records up in the built lists.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using talnorio.Mainlobby.Warehouse;

namespace talnorio.Mainlobby {
	public class ItemDataMgr : Singleton<ItemDataMgr> {
		/// <summary>
		/// Set on the first Init call, so repeated calls neither subscribe twice nor call
		/// Dictionary.Add again for keys already present, which would throw.
		/// </summary>
		private bool isInit;
		/// <summary>
		/// True only from the end of CreteAllData until the next ReleaseAllData; the change-message
		/// handler ignores messages while it is false.
		/// </summary>
		private bool isCreateData;

		/// <summary>
		/// Template rows keyed by crew template idx, so crews sharing a template cost one query;
		/// only ReleaseAllData clears it, so rebuilds triggered by messages reuse these rows.
		/// </summary>
		private Dictionary<long, DataRow> crewDbDataList = new Dictionary<long, DataRow>();
		private List<CrewItemData> crewItemDataList = new List<CrewItemData>();
		/// <summary>
		/// Same caching as crewDbDataList, for ship templates.
		/// </summary>
		private Dictionary<long, DataRow> shipDbDataList = new Dictionary<long, DataRow>();
		private List<ShipItemData> shipItemDataList = new List<ShipItemData>();
		private List<GrowthItemData> growthItemDataList = new List<GrowthItemData>();
		private List<StorageItemData> storageItemDataList = new List<StorageItemData>();

		/// <summary>
		/// Captured once in Init and spliced into queries as the text column name, so a language
		/// change after Init is not seen by the columns built from this field.
		/// </summary>
		private string language = string.Empty;
		/// <summary>
		/// Holds a label for each ItemStatus except None, so GetStatusString returns an empty
		/// string for None.
		/// </summary>
		private Dictionary<ItemStatus, string> statusStrList = new Dictionary<ItemStatus, string>();

		public enum ItemStatus {
			None = 0,
			InBattle,
			UseMentalModel,
			UseCrew,
			InDomitory
		}

		/// <summary>
		/// One owned crew: idx is the template id shared with crewDbDataList, uid is the instance
		/// id used for lookups and status checks, and lData points at the shared cached row.
		/// </summary>
		public class CrewItemData {
			public DataRow lData = null;
			public long idx = 0;
			public long uid = 0;
			public string itemName = string.Empty;
			public int starCount = 0;
			public string posImgName = string.Empty;
			public int level = 0;
			public long date = 0;
			public int reinforceCost = 0;
			public ItemStatus curStatus = ItemStatus.None;

			/// <summary>
			/// Checks run in order and later matches overwrite earlier ones, so InBattle wins over
			/// UseCrew. The status starts from None on each reload.
			/// </summary>
			public void StatusReload() {
				this.curStatus = ItemStatus.None;
				if(WarehouseDef.IsCrewUsed(uid)) {
					this.curStatus = ItemStatus.UseCrew;
				}

				if(WarehouseDef.IsAtkCrew(uid)) {
					this.curStatus = ItemStatus.InBattle;
				}
			}
		}

		public class ShipItemData {
			public DataRow lData = null;
			public long idx = 0;
			public long uid = 0;
			public string itemName = string.Empty;
			public string shipKind = string.Empty;
			public int starCount = 0;
			public string imgName = string.Empty;
			public int level = 0;
			public long date = 0;
			public int breaktrough = 0;
			public string conditionImgName = string.Empty;
			public string favorabilityImgName = string.Empty;
			public int reinforceCost = 0;
			public int breakthroughCost = 0;
			public bool isAtk = false;
			public ItemStatus curStatus = ItemStatus.None;

			public DefaultAbility shipAbility;

			/// <summary>
			/// Later checks overwrite earlier ones, so the priority is InBattle, then
			/// UseMentalModel, then InDomitory. The builders leave curStatus at None, so callers
			/// must run this to fill it, while isAtk is fixed when the record is built.
			/// </summary>
			public void StatusReload() {
				this.curStatus = ItemStatus.None;
				if(WarehouseDef.IsInDomitory(uid)) {
					this.curStatus = ItemStatus.InDomitory;
				}

				if(WarehouseDef.IsFleetShipUsed(uid)) {
					this.curStatus = ItemStatus.UseMentalModel;
				}

				if(WarehouseDef.IsAtkShip(uid)) {
					this.curStatus = ItemStatus.InBattle;
				}
			}
		}

		public class GrowthItemData {
			public DataRow lData = null;
			public long idx = 0;
			public string itemName = string.Empty;
			public int starCount = 0;
			public string shipKind = string.Empty;
			public string itemImgName = string.Empty;
			public string backImgName = string.Empty;
		}

		/// <summary>
		/// count holds localized label text rather than a number, and packageType stays 0 when the
		/// item has no package product type.
		/// </summary>
		public class StorageItemData {
			public long idx = 0;
			public string name = string.Empty;
			public int grade = 0;
			public int price = 0;
			public string count = string.Empty;
			public string title = string.Empty;
			public string description = string.Empty;
			public string img = string.Empty;
			public string gradeImg1 = string.Empty;
			public string gradeImg2 = string.Empty;
			public int includeCrew = 0;
			public int packageType = 0;
		}

		public ItemDataMgr() {
		}

		public void Init() {
			if(this.isInit == true) {
				return;
			}

			this.isInit = true;

			// Rebuilds only the list tied to the changed key. item_storage feeds both the growth
			// and the storage lists, so both are rebuilt, and any other key is ignored.
			MessageBroker.Default.Receive<MsgServerDataChange>().Subscribe(_x => {
				if(this.isCreateData == true) {
					switch(_x.key) {
						case EServerDataKey.ships:
							this.CreateShipsData();
							break;
						case EServerDataKey.crews:
							this.CreateCrewsData();
							break;
						case EServerDataKey.item_storage:
							this.CreateGrowthData();
							this.CreateStorageData();
							break;
					}
				}
			}).AddTo(this);

			this.language = Localization.language;

			this.statusStrList.Add(ItemStatus.InBattle, Localization.Get("ui_1191"));
			this.statusStrList.Add(ItemStatus.UseMentalModel, Localization.Get("ui_934"));
			this.statusStrList.Add(ItemStatus.UseCrew, Localization.Get("ui_933"));
			this.statusStrList.Add(ItemStatus.InDomitory, Localization.Get("ui_1299"));
		}

		public string GetStatusString(ItemStatus _status) {
			if (this.statusStrList.ContainsKey(_status)) {
				return statusStrList[_status];
			}else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Release runs first, which also empties the template-row caches, so every template is
		/// queried again; isCreateData is set only after all four lists are built.
		/// </summary>
		public void CreteAllData() {
			this.ReleaseAllData();
			this.CreateCrewsData();
			this.CreateShipsData();
			this.CreateGrowthData();
			this.CreateStorageData();

			this.isCreateData = true;
		}

		public void ReleaseAllData() {
			this.crewDbDataList.Clear();
			this.shipDbDataList.Clear();
			this.crewItemDataList.Clear();
			this.shipItemDataList.Clear();
			this.growthItemDataList.Clear();
			this.storageItemDataList.Clear();

			this.isCreateData = false;
		}

		/// <summary>
		/// SingleOrDefault returns null when no record has the uid and throws if more than one
		/// does, so two server entries with the same uid make this throw.
		/// </summary>
		public CrewItemData GetCrewData(long _uid) {
			return this.crewItemDataList.SingleOrDefault(data => data.uid == _uid);
		}

		public ShipItemData GetShipData(long _uid) {
			return this.shipItemDataList.SingleOrDefault(data => data.uid == _uid);
		}

		/// <summary>
		/// Growth and storage records are looked up by item template idx, since they carry no
		/// instance uid.
		/// </summary>
		public GrowthItemData GetGrowthData(long _idx) {
			return this.growthItemDataList.SingleOrDefault(data => data.idx == _idx);
		}

		public StorageItemData GetStorageData(long _idx) {
			return this.storageItemDataList.SingleOrDefault(data => data.idx == _idx);
		}

		/// <summary>
		/// Rebuilds shipItemDataList from the server ships JSON array, one record per entry, in
		/// array order. The entry's ship_idx picks a cached template row, and the rest comes from
		/// per-grade cost lookups in common_info and from range lookups for the condition and
		/// favorability images.
		/// </summary>
		private void CreateShipsData() {
			this.shipItemDataList.Clear();
		
			JArray jArray = JArray.Parse(databox.Core.data["ships"].Value);

			// The query ends with an open WHERE clause; each entry's template idx is appended to
			// it.
			string fixSql = "SELECT t." + this.language + " AS m_name, " +
							"st." + this.language + " AS s_name, " +
							"ut." + this.language + " AS s_t_name, " +
							"i.face_2d, " +
							"i.grade, " +
							"i.grade_num, " +
							"i.class, " +
							"i.MM_model_2d, " +
							"i.head_2d, " +
							"i.armor, " +
							"i.skill01_idx, " +
							"i.skill01_research_count, " +
							"i.skill02_idx, " +
							"i.skill02_research_count, " +
							"i.special_skill_idx, " +
							"i.special_skill_research_count, " +
							"i.passive_skill_idx, " +
							"i.passive_skill_research_count, " +
							"i.same_character " +
							"FROM ship_info AS i " +
							"LEFT JOIN MM_text AS t ON i.mentalmodel_name = t.code " +
							"LEFT JOIN ship_text AS st ON i.ship_name = st.code " +
							"LEFT JOIN ui_text AS ut ON i.class_name = ut.code " +
							"WHERE i.idx = ";

			foreach(JObject curJData in jArray) {
				ShipItemData data = new ShipItemData();
				this.shipItemDataList.Add(data);

				data.idx = curJData.Value<long>("ship_idx");
				data.uid = curJData.Value<long>("uid");
				data.level = curJData.Value<int>("level");
				data.date = curJData.Value<long>("date");
				data.breaktrough = curJData.Value<int>("breakthrough");

				DataTable dataTable = null;
				// Only the first sight of an idx queries the database; later entries with the same
				// idx, and rebuilds before ReleaseAllData, reuse the cached row.
				if(this.shipDbDataList.ContainsKey(data.idx) == false) {
					dataTable = SqliteDBMgr.Instance.Execute(fixSql + data.idx);
					this.shipDbDataList.Add(data.idx, dataTable[0]);
				}

				data.lData = this.shipDbDataList[data.idx];
				
				data.itemName = data.lData["m_name"].ToString();
				// This is a snapshot taken at build time; curStatus is left at None until
				// StatusReload runs.
				data.isAtk = WarehouseDef.IsAtkShip(data.uid);
				data.shipKind = data.lData["class"].ToString();

				int gradeNum = int.Parse(data.lData["grade_num"].ToString());
				// A lower grade_num gives more stars: grade_num 1 gives 6 - 1 = 5 stars and
				// grade_num 5 gives 1. gradeNum also indexes the WarehouseDef cost-title arrays
				// below, so it must lie within their bounds.
				data.starCount = 6 - gradeNum;

				// gradeNum selects the common_info title whose value is the gold cost; int.Parse
				// throws FormatException if that value is not numeric.
				dataTable = SqliteDBMgr.Instance.Execute("SELECT value FROM common_info WHERE title = '" + WarehouseDef.reinforceGoldVal[gradeNum] + "'");
				data.reinforceCost = int.Parse(dataTable[0]["value"].ToString());

				dataTable = SqliteDBMgr.Instance.Execute("SELECT value FROM common_info WHERE title = '" + WarehouseDef.breakthroughGoldVal[gradeNum] + "'");
				data.breakthroughCost = int.Parse(dataTable[0]["value"].ToString());

				int cond = curJData.Value<int>("condition");
				// Finds the condition_info band whose min and max enclose the ship's condition;
				// for example, condition 50 matches a row with min 40 and max 60. Only the first
				// matching row is read, and a signal of "0" leaves conditionImgName empty.
				DataTable condInfo = SqliteDBMgr.Instance.Execute("SELECT condition_image_signal FROM condition_info WHERE condition_min <= " + cond + " AND condition_max >= " + cond);
				if(condInfo[0]["condition_image_signal"].ToString() != "0") {
					data.conditionImgName = condInfo[0]["condition_image_signal"].ToString();
				}

				int fav = curJData.Value<int>("favorability");
				// Uses the same band lookup for favorability, where a signal of "0" likewise
				// leaves the image name empty.
				DataTable favInfo = SqliteDBMgr.Instance.Execute("SELECT favorability_image_signal FROM favorability_info WHERE favorability_min <= " + fav + " AND favorability_max >= " + fav);
				if(favInfo[0]["favorability_image_signal"].ToString() != "0") {
					data.favorabilityImgName = favInfo[0]["favorability_image_signal"].ToString();
				}

				// Reads from the lobby scene's ability manager, so scene_mainlobby.Instance must
				// exist whenever ships are rebuilt.
				data.shipAbility = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(data.uid);
			}
		}

		/// <summary>
		/// Follows the same flow as CreateShipsData, without the condition, favorability or
		/// breakthrough data; level is taken from reinforcement_count, and the template query joins
		/// from crew_text to crew_info, filtered on the crew_info idx.
		/// </summary>
		private void CreateCrewsData() {
			string fixSql = "SELECT t." + this.language + " AS m_name, " +
							"i.face_2d, " +
							"i.head_2d, " +
							"i.top_2d, " +
							"i.grade, " +
							"i.grade_num, " + 
							"i.specialty " + 
							"FROM crew_text AS t " + 
							"LEFT JOIN crew_info AS i ON t.code = i.name " + 
							"WHERE i.idx = ";

			this.crewItemDataList.Clear();
			JArray jArray = JArray.Parse(databox.Core.data["crews"].Value);

			foreach(JObject curJData in jArray) {
				CrewItemData data = new CrewItemData();
				this.crewItemDataList.Add(data);

				data.idx = curJData.Value<long>("crew_idx");
				data.uid = curJData.Value<long>("uid");
				data.level = curJData.Value<int>("reinforcement_count");
				data.date = curJData.Value<long>("date");

				DataTable dataTable = null;
				if(this.crewDbDataList.ContainsKey(data.idx) == false) {
					dataTable = SqliteDBMgr.Instance.Execute(fixSql + data.idx);
					data.lData = dataTable[0];
					this.crewDbDataList.Add(data.idx, dataTable[0]);
				}

				data.lData = this.crewDbDataList[data.idx];

				data.itemName = data.lData["m_name"].ToString();
				// specialty is appended to a fixed prefix; for example, specialty 3 gives
				// icon_crew_position_03.
				data.posImgName = "icon_crew_position_0" + data.lData["specialty"].ToString();

				int gradeNum = int.Parse(data.lData["grade_num"].ToString());
				data.starCount = 6 - gradeNum;

				dataTable = SqliteDBMgr.Instance.Execute("SELECT value FROM common_info WHERE title = '" + WarehouseDef.reinforceCrewGoldVal[gradeNum] + "'");
				data.reinforceCost = int.Parse(dataTable[0]["value"].ToString());
			}
		}

		/// <summary>
		/// Collects the idx values from four item_storage lists, keeps those whose item_info row
		/// has category 3, 4 or 5, and builds one record per kept idx from a per-item query.
		/// Nothing is cached, so each call queries every item again.
		/// </summary>
		private void CreateGrowthData() {
			this.growthItemDataList.Clear();
			JObject jData = JObject.Parse(databox.Core.data["item_storage"].Value);
			List<IGrouping<long, JToken>> joinData = new List<IGrouping<long, JToken>>();
			// GroupBy merges repeated idx values within one list, but an idx found in two lists
			// still yields two groups and therefore two records.
			List<IGrouping<long, JToken>> expendableData = ((jData["expendable"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();
			List<IGrouping<long, JToken>> enhancementData = ((jData["enhancement"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();
			List<IGrouping<long, JToken>> reinforcementData = ((jData["reinforcement"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();
			List<IGrouping<long, JToken>> hyugaData = ((jData["hyuga"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();

			joinData.AddRange(expendableData);
			joinData.AddRange(enhancementData);
			joinData.AddRange(reinforcementData);
			joinData.AddRange(hyugaData);

			DataTable dataTable = SqliteDBMgr.Instance.Execute("SELECT idx FROM item_info WHERE category IN (3, 4, 5)");
			// The join keeps the order of joinData, so records follow the list order expendable,
			// enhancement, reinforcement, hyuga, and first appearance within each list; an idx
			// with no matching item_info row is dropped.
			List<long> productList = (from _jData in joinData
									  join _tData in dataTable.Rows
									  on _jData.Key equals long.Parse(_tData["idx"].ToString())
									  select _jData.Key
									  ).ToList();
			string fixSql = "SELECT i.img, i.grade, i.price, i.etc_status, g.grade_iconFrame, t." + this.language +
							" AS name FROM item_info AS i LEFT JOIN item_text AS t ON i.name = t.code LEFT JOIN item_grade_info AS g ON "+
							"i.grade = g.grade_num WHERE i.idx = ";

			foreach(long pIdx in productList) {
				GrowthItemData data = new GrowthItemData();
				this.growthItemDataList.Add(data);

				data.idx = pIdx;
				DataTable gDataTable = SqliteDBMgr.Instance.Execute(fixSql + pIdx);
				data.lData = gDataTable[0];
				data.itemName = data.lData["name"].ToString();
				data.itemImgName = data.lData["img"].ToString();
				data.backImgName = data.lData["grade_iconFrame"].ToString();
				data.shipKind = data.lData["etc_status"].ToString();
				// Uses the same star mapping as ships, based on the item grade: grade 2 gives 4
				// stars.
				data.starCount = 6 - int.Parse(data.lData["grade"].ToString());
			}
		}

		/// <summary>
		/// Works like CreateGrowthData, but it also takes the material list, accepts any item_info
		/// idx without a category filter, and fills description, price, package type and grade
		/// frames.
		/// </summary>
		private void CreateStorageData() {
			this.storageItemDataList.Clear();
			JObject jData = JObject.Parse(databox.Core.data["item_storage"].Value);
			List<IGrouping<long, JToken>> joinData = new List<IGrouping<long, JToken>>();
			List<IGrouping<long, JToken>> expendableData = ((jData["expendable"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();
			List<IGrouping<long, JToken>> enhancementData = ((jData["enhancement"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();
			List<IGrouping<long, JToken>> reinforcementData = ((jData["reinforcement"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();
			List<IGrouping<long, JToken>> hyugaData = ((jData["hyuga"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();
			List<IGrouping<long, JToken>> materialData = ((jData["material"]["list"] as JArray).GroupBy(data => data.Value<long>("idx"))).ToList();

			joinData.AddRange(expendableData);
			joinData.AddRange(enhancementData);
			joinData.AddRange(reinforcementData);
			joinData.AddRange(hyugaData);
			joinData.AddRange(materialData);

			DataTable dataTable = SqliteDBMgr.Instance.Execute("SELECT idx FROM item_info");
			// As in CreateGrowthData, the records keep the list order and drop any idx that has no
			// item_info row.
			List<long> itemList = (from _jData in joinData
								   join _tData in dataTable.Rows
								   on _jData.Key equals long.Parse(_tData["idx"].ToString())
								   select _jData.Key
									   ).ToList();
			// The name and description columns use Localization.language as read at call time,
			// while count below uses the language captured in Init.
			string fixSql = "SELECT i.img, i.grade, i.price, t1." + Localization.language +
							" AS name, t2." + Localization.language + " AS des, g.grade_nameFrame, g.grade_iconFrame, p.product_1_type, i.include_crews FROM item_info AS i LEFT JOIN item_text AS t1 ON i.name = t1.code LEFT JOIN " +
							"item_text AS t2 ON i.content = t2.code LEFT JOIN item_grade_info AS g ON i.grade = g.grade_num " +
							"LEFT JOIN package_info AS p ON i.package_idx = p.idx WHERE i.idx = ";

			foreach(long iIdx in itemList) {
				StorageItemData data = new StorageItemData();
				this.storageItemDataList.Add(data);

				DataTable gDataTable = SqliteDBMgr.Instance.Execute(fixSql + iIdx);
				data.idx = iIdx;
				data.grade = int.Parse(gDataTable[0]["grade"].ToString());
				data.price = int.Parse(gDataTable[0]["price"].ToString());
				data.includeCrew = int.Parse(gDataTable[0]["include_crews"].ToString());
				data.name = gDataTable[0]["name"].ToString();
				// package_info is joined with a LEFT JOIN, so an item without a package row has a
				// null product type, and packageType then stays 0.
				if(gDataTable[0]["product_1_type"] != null) {
					data.packageType = int.Parse(gDataTable[0]["product_1_type"].ToString());
				}else {
					data.packageType = 0;
				}
				// The same ui_text label is queried again for every item and is stored as text.
				data.count = SqliteDBMgr.Instance.Execute("SELECT "+ this.language + " FROM ui_text WHERE code = \"ui_636\"")[0][this.language].ToString();
				data.title = gDataTable[0]["name"].ToString();
				data.description = gDataTable[0]["des"].ToString();
				data.img = gDataTable[0]["img"].ToString();
				// The frame images come from the item_grade_info row matching the item's grade
				// number from the main query.
				DataTable gradeTable = SqliteDBMgr.Instance.Execute("SELECT grade_nameFrame, grade_iconFrame FROM item_grade_info WHERE grade_num = " + gDataTable[0]["grade"].ToString());
				data.gradeImg1 = gradeTable[0]["grade_nameFrame"].ToString();
				data.gradeImg2 = gradeTable[0]["grade_iconFrame"].ToString();
			}
		}
	}
}
