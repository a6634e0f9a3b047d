/*
 * Generic pool that tracks objects in one list and the last time each was handed out in a parallel
 * list. The two lists must stay the same length and in the same order. Subclasses supply creation,
 * in-use checks, activation and return through the virtual hooks, which throw unless overridden.
 * GetObject reuses a free object first, then creates one while under maxCount, and otherwise, when
 * forceGetObject is set, takes back the object that has gone longest since it was last handed out.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace FenleLio.Management
{
	public class ObjectPoolBase<T> where T : class
	{
		#region Serialize Variables
		[SerializeField] 
		protected bool forceGetObject;
		[SerializeField]
		protected int maxCount;
		[SerializeField]
		protected List<T> pool;
		[SerializeField]
		protected List<float> poolUseTime;
		#endregion

		#region Create Functions
		public ObjectPoolBase(int startCount, int maxCount, bool forceGetObject)
        {
			this.forceGetObject = forceGetObject;
			pool = new List<T>();
			poolUseTime = new List<float>();
			this.maxCount = maxCount;
			
            for (int i = 0; i < startCount; ++i)
            {
				// This virtual call runs before any subclass constructor body, so derived pools
				// pass 0 here and create start objects themselves.
				T newObject = this.CreateNewObject();
				
				if ( (object)newObject != null )
				{
					pool.Add(newObject);
					poolUseTime.Add(Time.time);
					ReturnObject(newObject);
				}
            }
        }

		protected virtual T CreateNewObject()
		{
			throw new NotImplementedException();
		}
		#endregion

		#region Show Functions
		protected virtual bool IsObjectInUse(T obj)
		{
			throw new NotImplementedException();
		}

		protected virtual void GetObjectFromPool(T obj)
		{
			throw new NotImplementedException();
		}
		#endregion

		#region Apply Functions
		protected virtual void ReturnObjectToPool(T obj)
		{
			throw new NotImplementedException();
		}
    
		/// <summary>Guaranteed to return an object unless pool max size is reached and forceGetObject is false</summary>
		/// <returns>An object from our pool</returns>
		public virtual T GetObject(Action<T> initializeBeforeSetActive = null)
		{			
			for (int i = 0; i < pool.Count; ++i)
			{
				if (!IsObjectInUse(pool[i]))
				{
					// When a callback is given, GetObjectFromPool is not called, so activating the
					// object is left to the callback.
					if ( initializeBeforeSetActive != null )
					{
						initializeBeforeSetActive(pool[i]);
					}
					else
					{
						GetObjectFromPool(pool[i]);
					}
					poolUseTime[i] = Time.time;

					return pool[i];
				}
			}

			
			// create a new one if we can
			if (maxCount <= 0 || pool.Count < maxCount)
			{
				T newObject = this.CreateNewObject();
				
				pool.Add(newObject);
				poolUseTime.Add(Time.time);
				
				if ( initializeBeforeSetActive != null )
				{
					initializeBeforeSetActive(newObject);
				}
				else
				{
					GetObjectFromPool(newObject);
				}
				
				return newObject;
			}
			else if (forceGetObject)
			{
				// Takes the smallest use time. Ties keep the lowest index, and because minTime
				// starts at the current time, index 0 is chosen when all objects were used this
				// frame. The object stays in use and is returned without any hook being called.
				int minIndex = 0;
				float minTime = Time.time;
				
				for (int i = 0; i < poolUseTime.Count; ++i)
				{
					if (poolUseTime[i] < minTime)
					{
						minTime = poolUseTime[i];
						minIndex = i;
					}
				}
				poolUseTime[minIndex] = Time.time;
				
				return pool[minIndex];
			}

			// Reached only when the pool is full and forceGetObject is false, so callers must
			// handle null.
			return default(T);
		}



		/// <summary>Return an object to the pool so we may use it again</summary>
		/// <param name="obj">The object we would like to return</param>
		public virtual void ReturnObject(T obj)
		{
			ReturnObjectToPool(obj);
		}
	
		public virtual void DeleteAllObjects()
		{
			// Only the lists are cleared; subclasses must dispose of the objects before calling
			// this.
			pool.Clear();
			poolUseTime.Clear();
		}
		
		#endregion
	}
}
