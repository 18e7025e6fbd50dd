/*
 * Generic base that stores one serialized reference-type value in an asset, converts implicitly to
 * it and forwards ToString to it.
 */
using UnityEngine;

namespace Quamelio {

	public class ClassToAsset<UnderlyingType> : QuamelioScriptableObject where UnderlyingType : class {

		[SerializeField] protected UnderlyingType m_Value;

		public static implicit operator UnderlyingType(ClassToAsset<UnderlyingType> me) => me.m_Value;

		public UnderlyingType value => m_Value;

		public override string ToString() => m_Value.ToString();

	}

}
