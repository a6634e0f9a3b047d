/*
 * Pools instances of a MonoBehaviour prefab. Unused objects are kept inactive under a chosen
 * parent transform. Whether an object is in use is read from its GameObject's activeSelf flag, so
 * deactivating an object by any other means also frees it for reuse.
 */
using UnityEngine;
using System;

namespace FenleLio.Management
{
	public class ObjectPool<T> : ObjectPoolBase<T> where T : MonoBehaviour
	{
		#region Serialize Variables
		[SerializeField] 
		private T prefab;
		[SerializeField] 
		private Transform inactiveParent;
		#endregion

		#region Create Functions
		public ObjectPool(T prefab, Transform inactiveParent, int startCount, int maxCount, bool forceGetObject = false) : base(0, maxCount, forceGetObject)
		{
			this.prefab = prefab;
			this.inactiveParent = inactiveParent;
			// The start objects are made here, once prefab is set; the base constructor runs first.
			for (int i = 0; i < startCount; ++i)
			{
				// CreateNewObject already parents and deactivates the instance, so each start
				// object is free at once.
				pool.Add(CreateNewObject());
				poolUseTime.Add(Time.time);
			}
		}
	
		protected override T CreateNewObject()
		{
			T newObject = UnityEngine.Object.Instantiate(prefab);
			
			// New instances begin inactive. GetObject only activates one afterwards when no
			// callback is given.
			ReturnObjectToPool(newObject);
			
			return newObject;
		}
		#endregion

		#region Show Functions
		protected override bool IsObjectInUse(T obj)
		{
			return obj.gameObject.activeSelf;
		}

		protected override void GetObjectFromPool(T obj)
		{
			obj.gameObject.SetActive(true);
		}
	

		#endregion
	
		#region Apply Functions
		protected override void ReturnObjectToPool(T obj)
		{
			// Objects handed out stay under this parent until the caller moves them.
			obj.transform.parent = inactiveParent;
			obj.gameObject.SetActive(false);
		}

        public override void DeleteAllObjects()
        {
            // Destroy only removes the GameObjects; base then clears the lists.
            foreach (T pItem in pool)
            {
                UnityEngine.Object.Destroy(pItem.gameObject);
            }

            base.DeleteAllObjects();
        }
		#endregion
	}
}
