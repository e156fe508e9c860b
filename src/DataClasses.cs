/*
 * These are the shapes JsonUtility parses the catalogue into: a school holds standards, each
 * standard holds subjects, each subject holds topics, and each topic holds model names.
 */
using System;

[Serializable]
public class School
{
    public Standard[] Standard;
}

[Serializable]
public class Standard
{
    public string ID;
    public SubjectsList[] Subject;
}

[Serializable]
public class SubjectsList
{
    public string SubName;
    public Topic[] topics;
}

[Serializable]
public class Topic
{
    public string TName;
    public string[] Model;
}
