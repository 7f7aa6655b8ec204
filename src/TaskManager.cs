using System.Threading;
using UnityEngine;

public class TaskBase
{
	// flag when task is done.
	private bool m_bDone = false;

	#region public variables
	/// <summary>
	/// Only TaskMain sets it, and nothing clears it.
	/// </summary>
	public bool IsDone
	{
		get { return m_bDone; }
	}
	#endregion

	/// <summary>
	/// Executing a job routine.
	/// </summary>
	public virtual void TaskMain()
	{
		// need to call this function at the end of routine so that it will notice TaskManager.cs that this task is finished.
		m_bDone = true;
	}
}

// Thread class.
public class TaskManager : MonoBehaviour
{
	public int threadsCount = 0;
}
/// <summary>
/// Linked queue with sentinels at both ends: Enqueue writes the item into the head sentinel and
/// prepends a new one, and items leave at the tail. No locking happens here, and Dequeue is meant
/// for a queue that is not empty.
/// </summary>
public class ThreadQueue<T>
{
	public class ThreadQueueElem
	{
		public ThreadQueueElem next, prev; // network of element inside queue
		public T data; // information which is going to be delivered into thread

		public ThreadQueueElem()
		{

		}
	};

	public ThreadQueueElem head;
	public ThreadQueueElem tail;

	// constructor
	public ThreadQueue()
	{
		head = new ThreadQueueElem ();
		tail = new ThreadQueueElem ();
		head.next = tail;
		tail.prev = head;
	}

	// flag if this queue is empty or not
	public bool IsEmpty
	{
		get
		{
			// Empty when only the two sentinels remain linked.
			return (head == null || tail == null || head.next == tail);
		}
	}

	// insert an element to the head in queue
	public void Enqueue (T item)
	{
		head.data = item;

		ThreadQueueElem tq = new ThreadQueueElem ();
		tq.next = head;
		head.prev = tq;
		head = tq;
	}

	// pop and return last element in queue
	public T Dequeue ()
	{
		ThreadQueueElem last = tail;
		tail = tail.prev;
		tail.next = null;
		last.prev = null;

		return tail.data;
	}
}
