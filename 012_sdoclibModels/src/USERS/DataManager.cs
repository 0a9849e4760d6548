/*
 * Reads the unblocked rows of the users table through LINQ to SQL and moves them to and from
 * per-user JSON files. The constructor takes a snapshot of those users. GetSqlData then builds
 * extended user records in _exUsers for the ids it is given, and SerializeToJson writes each of
 * those records to its own file. GetJsonData counts the files, and Deserialize reads them back
 * into _exUsers. GetSqlData must run before SerializeToJson, because SerializeToJson writes only
 * what _exUsers holds at that moment.
 */
using static Isdoc_lib.ExClasses;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;

namespace sdoc_lib.Models.USERS
{
	/// <summary>
	/// Класс для работы с классом провайдером
	/// </summary>
	public class DataManager : IModelProvider
	{
		#region Реализация интерфейса IProvider

		/// <summary>
		/// Контекст БД
		/// </summary>
		public DataModelDataContext Context;

		public const int ModelType = 0;

		/// <summary>
		/// Only GetExportReport reads this, and nothing in this class changes it.
		/// </summary>
		public int CrashRecords = 0;

		/// <summary>
		/// Наименование модели
		/// </summary>
		public string ModelName { get {return "Users";} }

		/// <summary>
		/// Выводомое имя
		/// </summary>
		public string Name { get { return HumanName; }  }


		/// <summary>
		/// These four dictionaries are cleared at the start of each Deserialize, and this class
		/// adds no entries to them.
		/// </summary>
		public Dictionary<string, int> DeserializeCount { get { return deserializeCount; } }
		public Dictionary<string, int> DeserializeInserted { get { return deserializeInserted;} }
		public Dictionary<string, int> DeserializeUpdated { get { return deserializeUpdated; } }
		public Dictionary<string, int> DeserializeSkiped { get { return deserializeSkiped; } }

		#region Интерфейс IModelProvider
		/// <summary>
		/// Список пользователей, полученный с сервера
		/// </summary>
		List<Users> _lstSqlUsers = new List<Users>();

		/// <summary>
		/// Filled once in the constructor, and returned by Deserialize as the second item of its
		/// tuple.
		/// </summary>
		public List<IUsers> _lstSqlIUsers = new List<IUsers>();
		/// <summary>
		/// Cleared and refilled by both GetSqlData and Deserialize, then written out by
		/// SerializeToJson.
		/// </summary>
		public List<IUsersExtendedModel> _exUsers = new List<IUsersExtendedModel>();

		/// <summary>
		/// Фильтр
		/// </summary>
		public Filter Filter { get; set; }

		/// <summary>
		/// Инициализация фильтра
		/// </summary>
		public void InitFilter(object[] parameters)
		{
			// This provider supports no filtering, so both filter methods always throw.
			throw new NotSupportedException();
		}

		public void SetFilter(List<object> list, bool ismart)
		{
			throw new NotSupportedException();
		}

		#endregion

		#endregion

		#region Поля	

		/// <summary>
		/// Выводомое имя
		/// </summary>
		public string HumanName = "";

		/// <summary>
		/// ConnectionString
		/// </summary>
		public string ThisConnectionString = "";

		Dictionary<string, int> deserializeCount = new Dictionary<string, int>();

		Dictionary<string, int> deserializeInserted = new Dictionary<string, int>();

		Dictionary<string, int> deserializeUpdated = new Dictionary<string, int>();

		Dictionary<string, int> deserializeSkiped = new Dictionary<string, int>();

		#endregion

		#region Конструкторы
		public DataManager(string connectionString)
		{
			ThisConnectionString = connectionString;
			Context = new DataModelDataContext(connectionString);
            // LINQ to SQL reads this value in seconds, so each query may run for up to five
            // minutes.
            Context.CommandTimeout = 300;

			#region UsersLoad

			#region Isdoc клиента (инициализация и заполнение используемых из них данных
			// This snapshot is never rebuilt. GetSqlData and AddAndNewSqlUsers look users up in
			// it, so users added to the table later are not found here.
			_lstSqlUsers = Context.Users.Where(s => s.blocked == false).ToList();
			foreach(var u in _lstSqlUsers)
			{
				_lstSqlIUsers.Add(new OverUsers()
				{
					Blocked = u.blocked,
					Comment = u.Comment,
					Id = u.ID,
					Login = u.Login,
					Name = u.name,
					Parameters = u.Parameters,
					Password = u.password,
					RoleId = u.RoleId,
					Version = u.version,
					IsRemote = u.IsRemote,
				});
			}
			#endregion
			#endregion

			InitializeDocumentNames();

		}

		#endregion

		#region Методы Интерфейса

		private void InitializeDocumentNames() { HumanName = "Пользователи"; }

		/// <summary>
		/// Выполняет выборку и заполнение списка типов документов, полученных с сервера
		/// </summary>
		public IModelsInfo GetSqlData(object[] parameters)
		{
			Context.Refresh(RefreshMode.OverwriteCurrentValues, this.Context.Users);

			_exUsers.Clear();
			// Any argument other than a single list of (user ids, document) tuples gives a result
			// with Count 0. Null tuples are skipped.
			if (parameters.Length == 1 && parameters[0] is List<Tuple<List<Guid>, string>>)
			{
				foreach (var t in (parameters[0] as List<Tuple<List<Guid>, string>>).Where(s => s != null))
				{
					foreach (var userId in t.Item1)
					{
						// Merges by Id. Example: tuples ([A,B],"d1") and ([A],"d2") give A with
						// {d1,d2} and B with {d1}, so Count is 2.
						var u = _exUsers.FirstOrDefault(s => s.Id == userId);
						if (u == null)
						{
							// Ids missing from the unblocked snapshot are dropped without any
							// message.
							if (_lstSqlUsers.FirstOrDefault(s => s.ID == userId) != null)
							{
								var tmpUser = _lstSqlUsers.First(s => s.ID == userId);
								var newExUser = new UsersExtendedModel()
								{
									Name = tmpUser.name,
									Password = tmpUser.password,
									Parameters = tmpUser.Parameters,
									Id = tmpUser.ID,
									Login = tmpUser.Login,
									Blocked = tmpUser.blocked,
									Version = tmpUser.version,
									RoleId = tmpUser.RoleId,
									Comment = tmpUser.Comment,
									IsRemote = tmpUser.IsRemote,
								};
								newExUser.DocumentSet.Add(t.Item2);
								_exUsers.Add(newExUser);
							}
						}
						else
						{
							// Keeps DocumentSet free of duplicate documents.
							if (!u.DocumentSet.Contains(t.Item2)) u.DocumentSet.Add(t.Item2);
						}
					}
				}
				var lstModels = new ModelsInfo()
				{
					ModelType = 0,
					Count = _exUsers.Count(),
					HumanName = this.HumanName,
					ModelName = this.ModelName,
					IsSelected = false,
					ModelAccess = this
				};
				return lstModels;
			}
			return new ModelsInfo()
			{
				ModelType = 0,
				Count = 0,
				HumanName = this.HumanName,
				ModelName = this.ModelName,
				IsSelected = false,
				ModelAccess = this
			};
		}

		/// <summary>
		/// Выполняет сериализацию и сохранение данных выгруженных с сервера в локальную папку
		/// </summary>
		public Tuple<List<Guid>, string> SerializeToJson(string jsonFolderPath, string savePath)
		{
			// A null folder means nothing is written. The method returns null in every case.
			Context.Refresh(RefreshMode.OverwriteCurrentValues, this.Context.Users);
			if (jsonFolderPath != null)
			{
				//Создание папки в локальной директории
				jsonFolderPath = jsonFolderPath + "\\" + ModelName;
				// Clears out the ModelName subfolder so it ends up holding only the current
				// _exUsers.
				if (System.IO.Directory.Exists(jsonFolderPath))
					System.IO.Directory.Delete(jsonFolderPath, true);
				System.IO.Directory.CreateDirectory(jsonFolderPath);
				foreach (var e in _exUsers)
				{
					// FileMode.CreateNew throws if the file already exists. Here the folder has
					// just been emptied, and GetSqlData adds each Id only once.
					using (System.IO.FileStream fs = System.IO.File.Open(jsonFolderPath + "\\_" + e.Id.ToString() + ".JSON", System.IO.FileMode.CreateNew))
					using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
					using (JsonWriter writer = new JsonTextWriter(sw))
					{
						writer.Formatting = Newtonsoft.Json.Formatting.Indented;
						JsonSerializer serializer = new JsonSerializer();
						serializer.Serialize(writer, e);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Выполняет сбор данных о документах содержащихся в локальной папке
		/// </summary>
		public IModelsInfo GetJsonData(string jsonFolderPath)
		{
			IModelsInfo result = new ModelsInfo();
			if (jsonFolderPath != null)
			{
				// Counts every file in the folder, whatever its extension. If the folder is
				// missing, GetFiles throws. A null path leaves Count at 0.
				result.Count = System.IO.Directory.GetFiles(jsonFolderPath + "\\" + ModelName + "\\").Count();
			}

			result.ModelType = 0;
			result.HumanName = this.HumanName;
			result.ModelName = this.ModelName;
			// Unlike GetSqlData, this result starts out selected.
			result.IsSelected = true;
			result.ModelAccess = this;
			return result;
		}

		/// <summary>
		/// Выполняет десериализацию данных из локальной папки и возвращает набор полученных данных
		/// </summary>
		public object[] Deserialize(Object[] parameters)
		{
			deserializeCount.Clear();
			deserializeInserted.Clear();
			deserializeUpdated.Clear();
			deserializeSkiped.Clear();
			Context.Refresh(RefreshMode.OverwriteCurrentValues, this.Context.Users);

			// A non-string or null argument, or more than one argument, makes the method return
			// null.
			if (parameters.Count() == 1 && parameters[0] is string)
			{
				// из входящих параметров получаем путь к файлу, в котором содержится сериализованный объект
				String path_string = parameters[0] as string;
				// Any records left over from GetSqlData are replaced with the contents of the
				// files.
				_exUsers.Clear();
				if (path_string != null)
				{
					string[] userJsonPaths = System.IO.Directory.GetFiles(path_string + "\\" + ModelName);
					foreach (var userJsonPath in userJsonPaths)
					{
						using (System.IO.FileStream fs = System.IO.File.Open(userJsonPath, System.IO.FileMode.Open))
						using (System.IO.StreamReader sr = new System.IO.StreamReader(fs))
						using (JsonTextReader reader = new JsonTextReader(sr))
						{
							JsonSerializer serializer = new JsonSerializer();
							_exUsers.Add(serializer.Deserialize(reader, typeof(UsersExtendedModel)) as UsersExtendedModel);
						}
					}
				}

				// The tuple holds the live lists, not copies. A later GetSqlData or Deserialize
				// clears and refills Item1 inside it.
				Tuple<List<IUsersExtendedModel>, List<IUsers>> lstUsers = new Tuple<List<IUsersExtendedModel>, List<IUsers>>(_exUsers, _lstSqlIUsers);

				object[] resultObject = new object[] { lstUsers };
				return resultObject;
			}
			return null;
		}

		/// <summary>
		/// Возвращает только новых пользователей для текущих данных, заполненных из json'а и для текущего пришедшего юзера
		/// </summary>
		public List<IUsers> AddAndNewSqlUsers(List<IUsers> lstUsers)
		{
			Context.Refresh(RefreshMode.OverwriteCurrentValues, this.Context.Users);

			List<IUsers> _lstSqlUsersNew = new List<IUsers>();
			// Reads the unblocked users fresh from the table, independent of the constructor
			// snapshot.
			var tmpUsers = Context.Users.Where(s => s.blocked == false).ToList();
			foreach (var u in tmpUsers)
			{
				_lstSqlUsersNew.Add(new OverUsers()
				{
					Blocked = u.blocked,
					Comment = u.Comment,
					Id = u.ID,
					Login = u.Login,
					Name = u.name,
					Parameters = u.Parameters,
					Password = u.password,
					RoleId = u.RoleId,
					Version = u.version,
					IsRemote = u.IsRemote,
				});
			}
			// Adds each incoming user whose Name matches no name in the constructor snapshot.
			// Example: the table has Ann and Bob, and the incoming users are Ann and Cy, so the
			// result is Ann, Bob and Cy.
			foreach (var user in lstUsers)
			{
				if (_lstSqlUsers.FirstOrDefault(s => s.name == user.Name) == null)
					_lstSqlUsersNew.Add(user);
			}

			return _lstSqlUsersNew;
		}

		/// <summary>
		/// Возвращает тип модели
		/// </summary>
		public int GetModelType()
		{
			return 0;
		}

		public void GetExportReport(IModelsInfo modelsInfo)
		{
			Context.Refresh(RefreshMode.OverwriteCurrentValues, this.Context.Users);
			modelsInfo.ErrorCount = CrashRecords;
			// Example: Count 5 with CrashRecords 0 gives SuccessCount 5.
			modelsInfo.SuccessCount = modelsInfo.Count - CrashRecords;
		}

		#endregion
	}
	/// <summary>
	/// Основная проблема, которую разрешает этот класс - это различие идентификаторов пользователей у разных клиентов и сервера. 
	/// Исходя из этих данных необходимо выполнить сопоставление данных.
	/// </summary>
	public class UsersExtendedModel : IUsersExtendedModel
	{
		#region Реализация интерфейса.
		public UsersExtendedModel()
		{
			// The list is created here so that GetSqlData can add documents to it straight away.
			DocumentSet = new List<string>();
		}
		public string Name { get; set; }

		public string SqlUserName { get; set; }

		public string Password { get; set; }

		public string Parameters { get; set; }

		public Guid Id { get; set; }

		public Guid NewId { get; set; }
		public string Login { get; set; }

		public Boolean Blocked { get; set; }

		public string Version { get; set; }

		public int? RoleId { get; set; }

		public string Comment { get; set; }

		public List<string> DocumentSet { get; set; }

		public bool IsRemote { get; set; }

		#endregion
	}

	/// <summary>
	/// A plain IUsers holding one users row's columns, used for _lstSqlIUsers and in
	/// AddAndNewSqlUsers.
	/// </summary>
	public class OverUsers : IUsers
	{
		public string Name { get; set; }

		public string Password { get; set; }

		public string Parameters { get; set; }

		public Guid Id { get; set; }

		public string Login { get; set; }

		public Boolean Blocked { get; set; }

		public string Version { get; set; }

		public int? RoleId { get; set; }

		public string Comment { get; set; }

		public bool IsRemote { get; set; }
	}
}
