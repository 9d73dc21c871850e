/*
 * Shows one market entry, an animal or a prop, sold under the common or the privilege category.
 * SetData picks the layout from the type and category pair, fills names and content captions, and
 * starts loading the image. UpdateSaleType works out the lock state from the player's level or
 * privilege level and shows the price in money or diamonds. The panel reads data and isLock after
 * OnClickBuy or OnClickCard pass this entry to it, so Init must come first.
 */
using UnityEngine;

// 市场卖出购买项
public class SaleItem : MonoBehaviour 
{
	public UILabel			labelName;				// 名字
	public UILabel			labelPrice;				// 售价
	public UISprite			spriteMoney;			// 钱币类型
	public GameObject		objHot;					// 热销
	public UILabel			labelHot;				// 热销
	public GameObject		objAnimal;				// 动物
	public UITexture		texAnimal;				// 动物头像
	public UILabel			labelPhrase;			// 表情用语
	public GameObject		objFood;				// 食物
	public UITexture		texFood;				// 食物图片
	public GameObject		objLock;				// 锁
	public UILabel			labelUnlockLevel;		// 解锁等级

	public UILabel			labelContent;			// 卖出内容
	public UILabel			labelValue;				// 卖出价值

	private PanelMarket		mPanelMarket;		// 面板
	private MarketItem		mData;				// 数据
	/// <summary>
	/// Set only by UpdateSaleType. If the category is neither common nor privilege, it keeps the
	/// value from earlier data.
	/// </summary>
	private bool			mIsLock;			// 锁

	public MarketItem data { get { return mData; } }
	public bool isLock { get { return mIsLock; } }

	public void Init(PanelMarket panel)
	{
		mPanelMarket = panel;
	}

	public void SetData(MarketItem data)
	{
		mData = data;

		// A null item clears images and names and returns before UpdateSaleType, so the lock badge
		// and price from earlier data stay as they were.
		if (mData == null)
		{
			texAnimal.mainTexture = null;
			texFood.mainTexture = null;
			labelName.text = string.Empty;
			labelPhrase.text = string.Empty;
			return;
		}
		else
		{
			objHot.SetActive(mData.hotsale);
			labelHot.text = InstanceMng.instance.GetDesc((int)Desc.Market.RE_XIAO);

            // Only three type and category pairs are laid out. Any other pair sets just the hot
            // badge before pricing.
            if (mData.type == MarketItem.TYPE_ANIMAL && mData.category == MarketItem.CATEGORY_COMMON)
			{
				objAnimal.SetActive(true);
				objFood.SetActive(false);
				
                // The looked-up definition is used without a null check, so animalDefId must
                // resolve to an existing animal.
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
				labelName.text = GameTool.GetStringByLanguage(animalDef.name);
				labelPhrase.text = GameTool.GetStringByLanguage(animalDef.phrase);
                InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, (path, obj, param) =>
				{
					Texture tex = obj as Texture;
					if (tex != null && texAnimal!=null)
					{
						texAnimal.mainTexture = tex;
					}
                });
            }
            else if (mData.type == MarketItem.TYPE_PROP && mData.category == MarketItem.CATEGORY_COMMON)
			{
				// The content and value captions are set for every common prop, but only food
				// switches to the food layout and loads a name and image. Other prop types leave
				// visibility, name and image as they were.
				var prop = mData.prop;
				labelContent.text = InstanceMng.instance.GetDesc((int)Desc.Market.JIA_GE);
                labelValue.text = InstanceMng.instance.GetDesc((int)Desc.Market.ZHONG_LIANG);

                if (prop.type == Prop.TYPE_FOOD)
                {
                    objAnimal.SetActive(false);
                    objFood.SetActive(true);

                    labelName.text = GameTool.GetStringByLanguage(prop.name);
                    InstanceMng.instance.resLoader.GetUITex(prop.icon, (path, obj, param) =>
                    {
                        Texture tex = obj as Texture;
                        if (tex != null && texFood != null)
                        {
                            texFood.mainTexture = tex;
                        }
                    });
                }
			}
            else if (mData.type == MarketItem.TYPE_PROP && mData.category == MarketItem.CATEGORY_PRIVILEGE)
			{
				// Images and texts are cleared first so nothing from earlier data shows while the
				// new texture loads.
				texFood.mainTexture = null;
				texAnimal.mainTexture = null;
				labelName.text = string.Empty;
				labelPhrase.text = string.Empty;

				// A non-zero animalDefId on the item makes this an animal card. Otherwise the
				// item's prop is shown.
				if (mData.animalDefId != 0)
				{
					objAnimal.SetActive(true);
					objFood.SetActive(false);
					
                    var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
					labelName.text = GameTool.GetStringByLanguage(animalDef.name);
					labelPhrase.text = GameTool.GetStringByLanguage(animalDef.phrase);
                    InstanceMng.instance.resLoader.GetUITex(animalDef.portrait, (path, obj, param) =>
					{
						Texture tex = obj as Texture;
						if (tex != null && texAnimal!=null)
						{
							texAnimal.mainTexture = tex;
						}
                    });
				}
                else
				{
					objAnimal.SetActive(false);
					objFood.SetActive(true);

					// The content caption depends on the prop. A prop tied to an animal gets a
					// format filled with that animal's name, food gets the price and weight
					// captions, and anything else gets the prop's own name with an empty value.
					if (mData.prop.animalDefId != 0)
					{
						var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.prop.animalDefId);
						labelContent.text = string.Format(InstanceMng.instance.GetDesc((int)Desc.Market.TE_SHU_PIN_ZHONG), GameTool.GetStringByLanguage(animalDef.name));
					}
					else if (mData.prop.type == Prop.TYPE_FOOD)
					{
						labelContent.text = InstanceMng.instance.GetDesc((int)Desc.Market.JIA_GE);
						labelValue.text = InstanceMng.instance.GetDesc((int)Desc.Market.ZHONG_LIANG);
					}
					else
					{
						labelContent.text = GameTool.GetStringByLanguage(mData.prop.name);
						labelValue.text = string.Empty;
					}
					labelName.text = GameTool.GetStringByLanguage(mData.prop.name);
                    InstanceMng.instance.resLoader.GetUITex(mData.prop.icon, (path, obj, param) =>
					{
						Texture tex = obj as Texture;
						if (tex != null && texFood != null)
						{
							texFood.mainTexture = tex;
						}
					});

				}
			}
		}

		UpdateSaleType();
	}

	/// <summary>
	/// Requires non-null data, so call it only after SetData has been given an item.
	/// </summary>
	public void UpdateSaleType()
	{
		User user = InstanceMng.instance.GetLogicModule<IUser>().user;
		int vipLevel = InstanceMng.instance.GetLogicModule<IPrivilege>().privilegeLevel;
        if (mData.category == MarketItem.CATEGORY_COMMON)
		{
			// Example: player level 5 with required level 8 and Unlock false means locked. With
			// Unlock true, the item is open at any level.
			mIsLock = (user.levelValue < mData.requiredLevel) && !mData.Unlock;
			objLock.SetActive(mIsLock);
			// This sprite is replaced below when saleType is money or diamond.
			spriteMoney.spriteName = "general_06";
			if (mIsLock)
			{
				labelUnlockLevel.text = string.Format(InstanceMng.instance.GetDesc((int)Desc.Market.KAI_QI_JI_BI), mData.requiredLevel);
			}
		}
        else if (mData.category == MarketItem.CATEGORY_PRIVILEGE)
		{
			// The same rule as the common category, but compared against the privilege level
			// instead of the player level.
			mIsLock = (vipLevel < mData.requiredLevel) && !mData.Unlock;
			objLock.SetActive(mIsLock);
			spriteMoney.spriteName = "vip_vip";
			if (mIsLock)
			{
				labelUnlockLevel.text = string.Format(InstanceMng.instance.GetDesc((int)Desc.Market.KAI_QI_PRI), mData.requiredLevel);
			}
		}

        // Both amounts start at zero, so pairs with no price case below show "0".
        int saleMoney = 0, saleDiamond = 0;
        if (mData.type == MarketItem.TYPE_ANIMAL && mData.category == MarketItem.CATEGORY_COMMON)
        {
            var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
            saleMoney = animalDef.saleMoney;
            saleDiamond = animalDef.saleDiamond;
        }
        else if (mData.type == MarketItem.TYPE_PROP && mData.category == MarketItem.CATEGORY_COMMON)
        {
            var prop = mData.prop;
            if (prop.type == Prop.TYPE_FOOD)
            {
                saleMoney = prop.price;
                saleDiamond = prop.diamond;
            }
        }
        else if (mData.category == MarketItem.CATEGORY_PRIVILEGE)
        {
            if (mData.animalDefId != 0)
            {
                var animalDef = InstanceMng.instance.GetLogicModule<IAnimal>().GetAnimalDef(mData.animalDefId);
                saleMoney = animalDef.saleMoney;
                saleDiamond = animalDef.saleDiamond;
            }
            else
            {
                var prop = mData.prop;
                // A privilege prop gets a price only for these three types.
                if (prop.type == Prop.TYPE_MATIERAIL || prop.type == Prop.TYPE_OTHERS || prop.type == Prop.TYPE_FOOD)
                {
                    saleMoney = prop.price;
                    saleDiamond = prop.diamond;
                }

            }
        }

        // saleType alone decides which of the two amounts and which currency sprite are shown. Any
        // other saleType leaves the price label unchanged.
        if (mData.saleType == MarketItem.SALETYPE_MONEY)
        {
            labelPrice.text = saleMoney.ToString();
            spriteMoney.spriteName = "general_05";
        }
        else if (mData.saleType == MarketItem.SALETYPE_DIAMOND)
        {
            labelPrice.text = saleDiamond.ToString();
            spriteMoney.spriteName = "general_06";
        }
	}

    /// <summary>
    /// Passes this entry to the panel, which can read data and isLock from it.
    /// </summary>
    public void OnClickBuy()
    {
        mPanelMarket.SelectItem(this);
    }

    /// <summary>
    /// Passes this entry to the panel's card handler.
    /// </summary>
    public void OnClickCard()
    {
        mPanelMarket.SelectCard(this);
    }
}
