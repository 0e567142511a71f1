/*
 * Declares a serializable diary model class that has no members.
 */
using System;

namespace _Project.Scripts.Diary
{
    [Serializable]
    public class DiaryModel
    {
        
    }
}
