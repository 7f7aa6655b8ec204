/*
 * Keeps a fixed-size array used as a ring: Init allocates or resizes it, copying the first
 * min(old, new) entries and filling the rest with the default value. AddValue advances the index
 * before storing, so the first value after Init lands in slot 1, and CurrentValue reads the last
 * slot written. Init must run before any other access.
 */
using UnityEngine;

public class CircularBuffer<T>
{
    // A circular buffer holds the last N _values_ added. Oldest elements are
    // overwritten by the last ones.

    public T[] array = null;
    T m_defaultValue;
    int m_currentIndex = 0;

    public int Size
    {
        get { return (array == null) ? 0 : array.Length; }
    }

    public int CurrentIndex
    {
        get { return m_currentIndex; }
    }

    public T CurrentValue
    {
        get { return array[m_currentIndex]; }
    }

    public void Init(int _size, T defaultValue)
    {
        m_defaultValue = defaultValue;

        T[] newArray = new T[_size];
        int index;
        int copySize = Mathf.Min(_size, Size);

        for(index = 0; index < copySize;  ++index)
        {
            newArray[index] = array[index];
        }
        for(; index < _size;  ++index)
        {
            newArray[index] = defaultValue;
        }

        // Keeps the index in range after shrinking: index 7 with a new size of 4 becomes 3.
        m_currentIndex = Mathf.Min(m_currentIndex, _size - 1);

        array = newArray;
    }

    public T this[int i]
    {
        get { return array[i]; }
        set { array[i] = value; }
    }

    public void AddValue(T value)
    {
        ++m_currentIndex;
        if (m_currentIndex >= Size)
            m_currentIndex = 0;

        array[m_currentIndex] = value;
    }
}
