using System;
using System.Reflection;

namespace Quamelio
{
	public class AutoFindAssetAttribute : QuamelioValidateAttribute
	{
		private string m_AssetPathOrSearchKeyword;

		public AutoFindAssetAttribute(string assetPathOrSearchKeyword = null)
		{
			m_AssetPathOrSearchKeyword = assetPathOrSearchKeyword;
		}

		public override void Validate(object caller, FieldInfo field)
		{
			DoValidate(caller, field, m_AssetPathOrSearchKeyword);
		}

		private void DoValidate(object caller, FieldInfo field, string assetPathOrSearchKeyword)
		{
		}
	}

	public class AutoFindComponentAttribute : QuamelioValidateAttribute
	{
		private AutoFindMode m_SearchMode;
		private bool m_IncludeInactive;
		private Type m_ExcludeByComponent;
		private bool m_SearchWithinPrefabInstance;
		private bool m_SearchWithinPrefabStage;
		private bool m_ErrorIfNotFound;

		public AutoFindComponentAttribute(AutoFindMode searchMode = AutoFindMode.Self, bool includeInactive = false,
			Type excludeByComponent = null, bool searchWithinPrefabInstance = false,
			bool searchWithinPrefabStage = false, bool errorIfNotFound = true)
		{
			this.m_SearchMode = searchMode;
			this.m_IncludeInactive = includeInactive;
			this.m_ExcludeByComponent = excludeByComponent;
			this.m_SearchWithinPrefabInstance = searchWithinPrefabInstance;
			this.m_SearchWithinPrefabStage = searchWithinPrefabStage;
			this.m_ErrorIfNotFound = errorIfNotFound;
		}

		public override void Validate(object caller, FieldInfo field)
		{
		}
	}
}
