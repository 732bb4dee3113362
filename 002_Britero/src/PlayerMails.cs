/*
 * Keeps the player's mail list sorted by Mail.SortFunc, along with an id-to-index lookup, two
 * views filtered by type and summary flags. RefreshMails replaces everything, while UpdateMails
 * merges changes. Both then sort, rebuild the lookup and refill the type lists in that order,
 * because the lookup stores list positions and sorting changes them.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Britero.Core;

/// <summary>
/// 玩家当前的邮件信息
/// </summary>
public class PlayerMails
{
    public PlayerMails()
    {
        Mails = new List<Mail>();
        MailLookupMap = new Dictionary<string, int>();
        SystemMails = new List<Mail>();
        AwardMails = new List<Mail>();
    }
    
    public List<Mail> Mails { get; private set; }
    /// <summary>
    /// Maps each mail Id to its index in Mails; it is valid only right after RebuildLookupMap,
    /// since any sort or insert shifts positions.
    /// </summary>
    public Dictionary<string, int> MailLookupMap { get; private set; }
    
    //系统邮件
    public List<Mail> SystemMails { get; private set; }

    //奖励邮件
    public List<Mail> AwardMails { get; private set; }

    //是否能领取奖励
    public bool CanReceiveAward { get; private set; }

    public bool CanReadSysMail { get; set; }

    // 建立查找表
    private void RebuildLookupMap()
    {
        MailLookupMap.Clear();
        for (int i = 0, count = Mails.Count; i < count; i++)
        {
            // A repeated Id keeps the last index written.
            MailLookupMap[Mails[i].Id] = i;
        }
    }


    /// <summary>
    /// 通过mail的id得到mail的index
    /// </summary>
    /// <param name="mailObjId"></param>
    /// <returns></returns>
    public int GetMailIndexByObjId(string mailObjId)
    {
        if (MailLookupMap.ContainsKey(mailObjId))
        {
            int index = MailLookupMap[mailObjId];
            return index;
        }
        // -1 means the id is not in the lookup; GetMailByObjId turns it into null.
        return -1;
    }

    /// <summary>
    /// 通过mail的id得到mail
    /// </summary>
    /// <param name="mailObjId"></param>
    /// <returns></returns>
    public Mail GetMailByObjId(string mailObjId)
    {
        int index = GetMailIndexByObjId(mailObjId);
        if (index >= 0)
        {
            return Mails[index];
        }
        return null;
    }

    //刷新邮件列表
    public void RefreshMails(JsonData playerMails)
    {
        Mails.Clear();
        for (int i = 0, count = playerMails.Count; i < count; i++)
        {
            JsonData mailData = playerMails[i];
            Mail mail = new Mail();
            mail.Parse(mailData);
            Mails.Add(mail);
        }
        Mails.Sort(Mail.SortFunc);
        RebuildLookupMap();

        //给按类型分开的邮件表赋值
        FillListsByType();
    }

    //更新邮件列表
    public void UpdateMails(JsonData updatedMails)
    {
        for (int i = 0, count = updatedMails.Count; i < count; i++)
        {
            JsonData missileData = updatedMails[i];
            string missileId = (string)missileData["id"];
            Mail mail = GetMailByObjId(missileId);
            //原来已有
            if (mail != null)
            {
                // Existing mails are reparsed in place and keep the same object; new ones are
                // appended and then positioned by the sort below.
                mail.Parse(missileData);
            }
            else //原来没有
            {
                mail = new Mail();
                mail.Parse(missileData);
                Mails.Add(mail);

            }
        }
        Mails.Sort(Mail.SortFunc);
        RebuildLookupMap();

        //给按类型分开的邮件表赋值
        FillListsByType();
    }


    /// <summary>
    /// 给按类型分开的邮件表赋值
    /// </summary>
    public void FillListsByType()
    {
        SystemMails.Clear();
        AwardMails.Clear();
        for (int i = 0, count = Mails.Count; i < count; i++)
        {
            Mail mail = Mails[i];
            // Type 0 goes to SystemMails and type 1 to AwardMails; a mail of any other type stays
            // only in Mails.
            if (mail.Type == 0)
            {
                SystemMails.Add(mail);
            }
            else if (mail.Type == 1)
            {
                AwardMails.Add(mail);
            }
        }
        // The flags are computed from the lists just filled, so they must run after the clears and
        // adds above.
        RefreshCanReceiveAward();
        RefreshCanReadSysMail();
    }

    /// <summary>
    /// 更新可上奖励状态
    /// </summary>
    public void RefreshCanReceiveAward()
    {
        CanReceiveAward = false;
        foreach (Mail m in AwardMails)
        {
            // True when any award mail has a State other than 2; e.g. states 2, 2, 0 give true,
            // all 2 give false, and an empty list gives false.
            if (!CanReceiveAward && m.State != 2)
            {
                CanReceiveAward = true;
            }
        }
    }

    /// <summary>
    /// 更新系统邮件状态
    /// </summary>
    public void RefreshCanReadSysMail()
    {
        CanReadSysMail = false;
        foreach (Mail m in SystemMails)
        {
            // True when any system mail has a State other than 1; an empty list gives false.
            if (!CanReadSysMail && m.State != 1)
            {
                CanReadSysMail = true;
            }
        }
    }

}
