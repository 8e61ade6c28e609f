using System;
using System.IO;
using System.Xml.Serialization;
using Plugin.Sdk.Interfaces;

namespace Plugin.Sdk.Services
{
	/// <summary>
	/// Хранит настройки типа <typeparamref name="T"/> в файле папки настроек (AppData/ProjectName).
	/// </summary>
	public class BaseConfigurationService<T> where T : new()
	{
		private readonly string _path;
		private readonly XmlSerializer _serializer = new XmlSerializer(typeof(T));

		public BaseConfigurationService(IGeneralConstantsService constantsService)
		{
			_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
				constantsService.ProjectName, typeof(T).Name + ".xml");
		}

		/// <summary>
		/// Загружает настройки; если файла нет, возвращает новые.
		/// </summary>
		public T Load()
		{
			if (!File.Exists(_path))
			{
				return new T();
			}

			using (var stream = File.OpenRead(_path))
			{
				return (T)_serializer.Deserialize(stream);
			}
		}

		/// <summary>
		/// Сохраняет настройки.
		/// </summary>
		public void Save(T config)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(_path));

			using (var stream = File.Create(_path))
			{
				_serializer.Serialize(stream, config);
			}
		}
	}
}
