/*
 * List-backed stack whose top is the end of the list, with the extra ability to remove an item
 * from anywhere in it.
 */
using System;
using System.Collections.Generic;

namespace SynoRel.datastructure
{
    public class PluckableStack<T>
    {
        private List<T> stack = new List<T>();

        public int Count
        {
            get { return stack.Count; }
            private set { throw new InvalidOperationException("Count cannot be assigned to!"); }
        }

        public void push(T item)
        {
            stack.Add(item);  
        }

        public T pop()
        {
            // Popping or peeking an empty stack throws InvalidOperationException instead of
            // returning a default value.
            if (stack.Count > 0)
            {
                var top = stack.Count - 1;
                var item = stack[top];
                stack.RemoveAt(top);

                return item;
            }
            else
            {
                throw new System.InvalidOperationException("Stack is empty!");
            }
        }

        public T peek()
        {
            if (stack.Count > 0)
            {
                return stack[stack.Count - 1];
            }
            else
            {
                throw new System.InvalidOperationException("Stack is empty!");
            }
        }

        public bool pluck(T itemToRemove)
        {
            // Removes the first equal item counting from the bottom, so with duplicates the oldest
            // copy goes; returns false if none matches.
            return stack.Remove(itemToRemove);
        }
    }
}
