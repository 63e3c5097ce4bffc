/*
 * Gathers the answer and type strings of an exercise, along with a difficulty value. Callers build
 * an empty instance, append arrays through AddAnswers and AddTypes as they find them, then call
 * RemoveDuplicatedValue once to collapse repeats before reading Answers and Types. The two arrays
 * are independent: nothing keeps them the same length or pairs an answer with a type.
 */
using System.Collections.Generic;
using System.Collections;

namespace Exercises.ResourceDownload
{
    /*Do not use*/
    public class ParameterData
    {
        string[] answers;
        string[] types;
        int difficult;

        public ParameterData()
        {
            answers = null;
            types = null;
            // Set to -1 here, while the other constructor defaults difficult to 0.
            difficult = -1;
        }

        public ParameterData(string[] answers = null, string[] type = null, int difficult = 0)
        {
            this.answers = new string[answers != null ? answers.Length : 0];
            // The field ends up holding the caller's array itself, so outside changes to it show
            // through here.
            this.answers = answers;

            types = new string[type != null ? type.Length : 0];
            types = type;

            this.difficult = difficult;
        }


        public string[] Answers
        {
            set
            {
                // A null value is ignored and the current array is kept, so Answers cannot be
                // cleared through this setter.
                if (value == null)
                {
                    return;
                }
                //Reset array
                if(answers != null)
                {
                    answers = null;
                }
                
                answers = new string[value.Length];
                // Stores the given reference, not a copy.
                answers = value;
            }
            get
            {
                return answers;
            }
        }

        public string[] Types
        {
            set
            {
                // Follows the same rule as Answers: null is ignored and the reference is stored as
                // is.
                if (value == null)
                {
                    return;
                }
                //Reset array
                if (types != null)
                {
                    types = null;
                }
                //Create new type-array
                //Add new data
                types = new string[value.Length];
                types = value;
            }
            get
            {
                return types;
            }
        }

        public int Difficult
        {
            set
            {
                difficult = value;
            }
            get
            {
                return difficult;
            }
        }


        /// <summary>
        /// Appends to the existing answers, starting from an empty list if there are none, and
        /// keeps repeats. For example, {"a"} plus {"b","a"} gives {"a","b","a"}. A null argument
        /// leaves the array unchanged.
        /// </summary>
        public void AddAnswers(string[] answers)
        {
            if (answers == null)
            {
                return;
            }

            ArrayList buffer = new ArrayList(this.answers ?? new string[0]);
            for (int i = 0; i < answers.Length; i++)
            {
                buffer.Add(answers[i]);
            }
            // ToArray(typeof(string)) builds a string[], so the field always receives a new array
            // after an append.
            this.answers = buffer.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Applies the same appending rule as AddAnswers to types.
        /// </summary>
        public void AddTypes(string[] types)
        {
            if (types == null)
            {
                return;
            }
            ArrayList buffer = new ArrayList(this.types ?? new string[0]);

            for(int i = 0; i < types.Length; i++)
            {
                buffer.Add(types[i]);
            }
            this.types = buffer.ToArray(typeof(string)) as string[];
        }

        /// <summary>
        /// Keeps the first occurrence of each value in its original order, so {"a","b","a"} becomes
        /// {"a","b"}. Contains makes each pass quadratic in the array length.
        /// </summary>
        public void RemoveDuplicatedValue()
        {
            List<string> buffer;

            // When answers is null the method returns here, which also leaves types with their
            // repeats.
            if (answers == null)
            {
                return;
            }
            //Remove duplicated 'answers'
            buffer = new List<string>();
            for(int i = 0; i < answers.Length; i++)
            {
                if(!buffer.Contains(answers[i]))
                {
                    buffer.Add(answers[i]);
                }
            }
            // Goes through the setter, which stores the array made by ToArray. Clearing buffer
            // afterwards does not touch it.
            Answers = buffer.ToArray();

            // The emptied list is reused for the types pass.
            buffer.Clear();
            // With answers done but no types, the method stops after the answers pass.
            if (types == null)
            {
                return;
            }
            //Remove duplicated 'types'
            for (int i = 0; i < types.Length; i++)
            {
                if (!buffer.Contains(types[i]))
                {
                    buffer.Add(types[i]);
                }
            }
            Types = buffer.ToArray();
        }
    }

}
