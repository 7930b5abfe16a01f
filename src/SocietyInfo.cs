/*
 * Holds one society's data parsed from server JSON, used both for the player's own society and for
 * list rows. The JSON constructor and RefreshInfo update only the fields present in the given
 * object, so repeated refreshes merge partial replies. The default constructor sets starting
 * values for a society with no server data. The raw JSON last passed to RefreshInfo is kept and
 * returned by ToJson. IsNull treats a society without an id or a name as absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocietyInfo
{
    public SocietyInfo()
    {
        societyType = SocietyType.Open;
        joinLevel = 16;
        societyLanguage = 1;
        // The list and logo are created here because RefreshInfo writes into them rather than
        // replacing them.
        if (ViceLordsGpid == null)
        {
            ViceLordsGpid = new List<string>();
        }
        if (logoInfo == null)
        {
            logoInfo = new LogoInfo();
        }
    }

    public SocietyInfo(JsonValue json)
    {
        if (ViceLordsGpid == null)
        {
            ViceLordsGpid = new List<string>();
        }
        if (logoInfo == null)
        {
            logoInfo = new LogoInfo();
        }
        RefreshInfo(json);
    }

    public string LordGpid
    {
        get; private set;
    }
    public List<string> ViceLordsGpid
    {
        get; private set;
    }
    public int memberCount
    {
        get; private set;
    }
    public bool isApply
    {
        get; private set;
    }

    public int impeachCdTime
    {
        get;
        private set;
    }

    /// <summary>
    /// 公会最小任务分数
    /// </summary>
    public int minTaskScore
    {
        get;
        private set;
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void RefreshInfo(JsonValue json)
    {
        // The whole object is stored, even when it carries only some of the fields.
        SaveMyJson(json);
        if (!json.Get(JsonFieldDefine.societyId).IsNull())
        {
            societyId = json.Get(JsonFieldDefine.societyId).GetString();
        }
        // When both societyId and id are present, id wins because it is read second.
        if (!json.Get("id").IsNull())
        {
            societyId = json.Get("id").GetString();
        }
        if (!json.Get(JsonFieldDefine.logoInfo).IsNull())
        {
            logoInfo.Refresh(json.Get(JsonFieldDefine.logoInfo));
        }
        if (!json.Get(JsonFieldDefine.name).IsNull())
        {
            societyName = json.Get(JsonFieldDefine.name).GetString();
        }
        if (!json.Get(JsonFieldDefine.desc).IsNull())
        {
            // The description is passed to CryptUtility.DESDecrypt; if that throws, the raw text
            // is unescaped with UnEscapeJavascriptString instead.
            try
            {
                societyDesc = CryptUtility.DESDecrypt(json.Get(JsonFieldDefine.desc).GetString());
            }
            catch
            {
                societyDesc = JsonUtility.UnEscapeJavascriptString(json.Get(JsonFieldDefine.desc).GetString());
            }
        }
        if (!json.Get(JsonFieldDefine.joinLevel).IsNull())
        {
            joinLevel = json.Get(JsonFieldDefine.joinLevel).GetInt();
        }
        if (!json.Get(JsonFieldDefine.lord).IsNull())
        {
            LordGpid = json.Get(JsonFieldDefine.lord).GetString();
        }
        if (!json.Get(JsonFieldDefine.isApply).IsNull())
        {
            // Only the value 1 means applied; any other number sets false.
            isApply = json.Get(JsonFieldDefine.isApply).GetInt() == 1;
        }
        if (!json.Get(JsonFieldDefine.memberCount).IsNull())
        {
            memberCount = json.Get(JsonFieldDefine.memberCount).GetInt();
        }
        if (!json.Get(JsonFieldDefine.type).IsNull())
        {
            societyType = (SocietyType)json.Get(JsonFieldDefine.type).GetInt();
        }
        if (!json.Get(JsonFieldDefine.language).IsNull())
        {
            societyLanguage = json.Get(JsonFieldDefine.language).GetInt();
        }
        // A present viceLords array replaces the whole list, and an empty array clears it; a
        // missing key keeps the old list.
        if (!json.Get(JsonFieldDefine.viceLords).IsNull())
        {
            JsonValue vice = json.Get(JsonFieldDefine.viceLords);
            ViceLordsGpid.Clear();
            for (int i = 0; i < vice.GetLength(); i++)
            {
                ViceLordsGpid.Add(vice.Get(i).GetString());
            }
        }

        // These two fields test with HasKey instead of IsNull, so a key present with a null value
        // is still read with GetInt.
        if(json.HasKey(JsonFieldDefine.impeachCdTime))
        {
            impeachCdTime = json.Get(JsonFieldDefine.impeachCdTime).GetInt();
        }
        if (json.HasKey(JsonFieldDefine.minTaskScore))
        {
            minTaskScore = json.Get(JsonFieldDefine.minTaskScore).GetInt();
        }
    }

    public void SetMinTaskScore(int minScore)
    {
        minTaskScore = minScore;
    }

    public void SaveMyJson(JsonValue societyData)
    {
        dataJson = societyData;
    }

    public JsonValue ToJson()
    {
        return dataJson;
    }

    /// <summary>
    /// 申请
    /// </summary>
    public void CallApply()
    {
        isApply = true;
    }

    /// <summary>
    /// 取消申请
    /// </summary>
    public void CallCancel()
    {
        isApply = false;
    }

    /// <summary>
    /// 创建
    /// </summary>
    /// <param name="societyId_"></param>
    public void CallCreate(string societyId_)
    {
        societyId = societyId_;
    }

    /// <summary>
    /// 解散
    /// </summary>
    public void CallExist()
    {
        societyId = string.Empty;
        societyName = string.Empty;
    }

    /// <summary>
    /// 编辑
    /// </summary>
    public void CallEdit(SocietyInfo info)
    {
        Copy(info);
    }

    /// <summary>
    /// logoInfo is assigned by reference, so both objects share one LogoInfo afterwards. LordGpid
    /// becomes the current player rather than info's lord. Vice lords, member count, apply state
    /// and the stored JSON are left unchanged.
    /// </summary>
    public void Copy(SocietyInfo info)
    {
        societyId = info.societyId;
        logoInfo = info.logoInfo;
        societyType = info.societyType;
        societyName = info.societyName;
        societyDesc = info.societyDesc;
        joinLevel = info.joinLevel;
        societyLanguage = info.societyLanguage;
        LordGpid = PlayerInfo.GetInstance().GetGpId();
    }

    /// <summary>
    /// The lord check comes first. Any gpid that is neither the lord nor in ViceLordsGpid,
    /// including null, counts as member.
    /// </summary>
    public SocietyDuty GetDuty(string gpId)
    {
        if (LordGpid == gpId)
        {
            return SocietyDuty.lord;
        }
        if (ViceLordsGpid.Contains(gpId))
        {
            return SocietyDuty.vice_lord;
        }
        return SocietyDuty.member;
    }

    /// <summary>
    /// 工会数据
    /// </summary>
    JsonValue dataJson;

    /// <summary>
    /// 工会id
    /// </summary>
    public string societyId;

    /// <summary>
    /// Logo
    /// </summary>
    public LogoInfo logoInfo;

    /// <summary>
    /// societyType
    /// </summary>
    public SocietyType societyType;

    /// <summary>
    ///工会的名称 
    /// </summary>
    public string societyName;

    /// <summary>
    /// 工会描述
    /// </summary>
    public string societyDesc;

    /// <summary>
    /// 加入等级
    /// </summary>
    public int joinLevel;

    /// <summary>
    /// 使用语言
    /// </summary>
    public int societyLanguage;

    public bool IsNull()
    {
        return string.IsNullOrEmpty(societyId) || string.IsNullOrEmpty(societyName);
    }
}
