/*
 * Extends the prop icon with an optional common sprite for currency-like rewards and an optional
 * count label. SetCommonIcon uses the DisplayData type to choose between the base textured icon,
 * the extra sprite alone, or a named common sprite. SetMarketIcon shows an animal portrait or a
 * prop icon for a SpecialMarket entry. The overridden color and size setters keep the common
 * sprite in step with the base icon.
 */
using UnityEngine;

public class UICommonIcon : UIPropIcon
{
    public UISprite spriteCommon;
    public UILabel labelCount;

    public override Color color
    {
        set
        {
            base.color = value;
            // spriteCommon is optional; Unity's bool conversion also treats a destroyed sprite as
            // missing.
            if (spriteCommon)
            {
                spriteCommon.color = value;
            }
        }
    }

    public override int size
    {
        set
        {
            // The base setter resizes the texture and the extra sprite, and the common sprite gets
            // the same square size without the 1.25 scale.
            base.size = value;

            if (spriteCommon)
            {
                spriteCommon.width = value;
                spriteCommon.height = value;
            }
        }
    }

    public void SetCommonIcon(DisplayData data)
    {
        // Null hides the whole icon through SetIcon's empty-path branch.
        if (data == null)
        {
            SetIcon(null);
            return;
        }

        gameObject.SetActive(true);
        // These types use the texture, and the prop type picks the fragment or crown overlay
        // inside SetIcon.
        if (data.type == DisplayData.TYPE_DEFAULT || data.type == DisplayData.TYPE_CROWN || data.type == DisplayData.TYPE_FRAGMENT)
        {
            if (spriteCommon) spriteCommon.gameObject.SetActive(false);
            texIcon.gameObject.SetActive(true);
            SetIcon(data.icon, data.propType);
        }
        else if (data.type == DisplayData.TYPE_ACTIVITY_FRAGMENT)
        {
            // Only the extra sprite stays visible; when spriteCommon is not assigned, this branch
            // changes nothing.
            if (spriteCommon)
            {
                spriteExtra.gameObject.SetActive(true);
                texIcon.gameObject.SetActive(false);
                spriteCommon.gameObject.SetActive(false);
            }
        }
        else
        {
            spriteExtra.gameObject.SetActive(false);
            texIcon.gameObject.SetActive(false);
            if (spriteCommon)
            {
                spriteCommon.gameObject.SetActive(true);

                // Diamond, experience and money each map to a fixed atlas sprite; other types keep
                // the previous sprite name.
                if (data.type == DisplayData.TYPE_DIAMOND)
                {
                    spriteCommon.spriteName = "general_01";
                }
                else if (data.type == DisplayData.TYPE_EXP)
                {
                    spriteCommon.spriteName = "general_05";
                }
                else if (data.type == DisplayData.TYPE_MONEY)
                {
                    spriteCommon.spriteName = "general_06";
                }
            }
        }

        if (labelCount)
        {
            // The count gets an X prefix, so a value of 3 shows X3.
            labelCount.text = string.Format("X{0}", data.value);
        }
    }

    public void SetMarketIcon(SpecialMarket data)
    {
        if (data == null)
        {
            SetIcon(null);
            return;
        }

        gameObject.SetActive(true);
        if (data.type == SpecialMarket.TYPE_ANIMAL)
        {
            // An unknown animal def id leaves the icon as it was, but the count label still
            // updates.
            AnimalDef animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(data.value);
            if (animalDef != null)
            {
                texIcon.gameObject.SetActive(true);
                SetIcon(animalDef.portrait);
            }
        }
        else if (data.type == SpecialMarket.TYPE_PROP)
        {
            texIcon.gameObject.SetActive(true);
            SetIcon(data.prop.icon, data.prop.type);
        }

        if (labelCount)
        {
            labelCount.text = string.Format("X{0}", data.count);
        }
    }
}
