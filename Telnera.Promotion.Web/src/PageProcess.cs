/*
 * Builds HTML pager markup for paged lists from a link pattern, the current page number and the
 * total page count. Each method returns a string of page numbers, with the current page
 * highlighted, plus previous/next links; BBSPageProcess, NewPageProcess2 and NewPageProcess3 also
 * add a jump dropdown for more than five pages. All four share one layout and differ only in how a
 * page link is formed: appending a query parameter, appending a path segment, substituting a
 * [page] marker, or substituting and then passing the result through StaticManager.GetStaticUrl.
 * They keep no state, so calls can come in any order.
 */
using System;
namespace Telnera.Promotion.Web
{
	/// <summary>
	/// Every member that does work is static, so callers never need an instance.
	/// </summary>
	public class PageProcess 
	{
		public PageProcess()
		{
		}
		#region
		/// <summary>
		/// Links are built as url + "&amp;currentPage=N", so url must already carry a query string:
		/// "/list.aspx?id=3" gives "/list.aspx?id=3&amp;currentPage=2". allPage picks one of three
		/// layouts: a single label, every page for 2 to 5 pages, or a five-number window plus the
		/// last page and a dropdown for more than 5. Unlike the other three methods, this one takes
		/// currentPage exactly as passed.
		/// </summary>
		public static string BBSPageProcess(string url,int currentPage,int allPage) 
		{
			// A single page gets a plain label with no links at all.
			if(allPage==1) 
			{
				return "<font color='#565656'>第</font><font color='#c83d65'>1</font><font color='#565656'>页</font>";
			}
			else if (allPage>1&&allPage<=5)
			{
				string strResult = "<font color='#565656'>第</font>&nbsp;";
				// The current page is written as highlighted text rather than a link, so it cannot
				// be clicked; every other page is a link.
				for(int i=1;i<=allPage;i++) 
				{
					if(i==currentPage) 
					{
						strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
					}
					else
					{
						strResult+="<a href='"+url+"&currentPage="+i.ToString()+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
					}

				}
				strResult+="<font color='565656'>页</font>&nbsp;";
				// Page 1 gets only a next link and the last page only a previous one, while pages
				// in between get both; for allPage=3 and currentPage=2, the links point to pages 1
				// and 3.
				if(1==currentPage)
				{
					strResult+="<a href='"+url+"&currentPage=2'><font color='#565656'>下一页</font></a>";
				}
				else if(currentPage==allPage)
				{
					strResult+="<a href='"+url+"&currentPage="+(allPage-1).ToString()+"'><font color='#565656'>上一页</font></a>";
				}
				else
				{
					strResult+="<a href='"+url+"&currentPage="+(currentPage-1).ToString()+"'><font color='#565656'>上一页</font></a>&nbsp;";
					strResult+="<a href='"+url+"&currentPage="+(currentPage+1).ToString()+"'><font color='#565656'>下一页</font></a>&nbsp;";
				}
				return strResult;
			}
			else if(allPage>5)
			{
				// A currentPage of 3 or less shows pages 1 to 5 fixed, because a window two pages
				// either side would start below page 1.
				if(currentPage-3<=0) 
				{
					string strResult = "<font color='#565656'>第</font>&nbsp;";
					for(int i=1;i<=5;i++) 
					{
						if(i==currentPage) 
						{
							strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
						}
						else
						{
							strResult+="<a href='"+url+"&currentPage="+i.ToString()+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
						}
					}
					// The ellipsis marks skipped pages; with allPage=6, page 6 follows page 5
					// directly, so none is added.
					if(allPage>6) 
					{
						strResult+= " … ";
					}
					// The last page is always linked here because allPage above 5 puts it outside
					// the 1 to 5 run.
					strResult+="<a href='"+url+"&currentPage="+allPage.ToString()+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
					strResult+="<font color='565656'>页</font>&nbsp;";
					// No last-page case is needed, since currentPage is at most 3 while allPage is
					// at least 6.
					if(1==currentPage)
					{
						strResult+="<a href='"+url+"&currentPage=2'><font color='#565656'>下一页</font></a>&nbsp;";
					}
					else
					{
						strResult+="<a href='"+url+"&currentPage="+(currentPage-1).ToString()+"'><font color='#565656'> 上一页</font></a>&nbsp;";
						strResult+="<a href='"+url+"&currentPage="+(currentPage+1).ToString()+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}

					strResult +="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
					// Changing the selection sends the browser to the chosen option's value, which
					// is the full link for that page; all pages from 1 to allPage are listed, with
					// the current one preselected.
					strResult+="<select onchange='javascript:window.location.href=this.value;'>";
					for(int i=1;i<=allPage;i++) 
					{
						if(i==currentPage) 
						{
							strResult +="<option value='"+url+"&currentPage="+i.ToString()+"' selected>"+i.ToString()+"</option>";
						}
						else
						{
							strResult +="<option value='"+url+"&currentPage="+i.ToString()+"'>"+i.ToString()+"</option>";
						}
					}
					strResult +="</select>";
					return strResult;
				}
				else 
				{
					// From page 4 on, the window spans two pages either side of currentPage and
					// slides left near the end to keep five numbers. For allPage=10 and
					// currentPage=9, endNum is 11 and startNum is 7, then startNum becomes
					// 7-(11-10)=6 and endNum 10, giving pages 6 to 10.
					int endNum	= 	currentPage+2;
					int startNum= 	currentPage-2;
					if(allPage<endNum)
					{
						startNum = startNum-(endNum-allPage);
						endNum = allPage;
					}
					string strResult = "<font color='#565656'>第</font>&nbsp;";
					// Pages below startNum get no link of their own; only the dropdown reaches
					// them.
					for(int i=startNum;i<=endNum;i++) 
					{
						if(i==currentPage) 
						{
							strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
						}
						else
						{
							strResult+="<a href='"+url+"&currentPage="+i.ToString()+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
						}
					}
					// For allPage=10 and currentPage=5 the window is 3 to 7: 10>8 adds the
					// ellipsis and 10>7 adds a link to page 10. Once the window reaches allPage,
					// neither is added.
					if(allPage>endNum+1) 
					{
						strResult+= " … ";
					}
					if(allPage>endNum) 
					{
						strResult+="<a href='"+url+"&currentPage="+allPage.ToString()+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
					}
					strResult+="<font color='565656'>页</font>&nbsp;";
					// On the last page only the previous link is written.
					if(currentPage==allPage)
					{
						strResult+="<a href='"+url+"&currentPage="+(allPage-1).ToString()+"'><font color='#565656'> 上一页</font></a>";
					}
					else
					{
						strResult+="<a href='"+url+"&currentPage="+(currentPage-1).ToString()+"'><font color='#565656'> 上一页</font></a>&nbsp;";
						strResult+="<a href='"+url+"&currentPage="+(currentPage+1).ToString()+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}
				
					strResult +="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
					strResult+="<select onchange='javascript:window.location.href=this.value;'>";
					for(int i=1;i<=allPage;i++) 
					{
						if(i==currentPage) 
						{
							strResult +="<option value='"+url+"&currentPage="+i.ToString()+"' selected>"+i.ToString()+"</option>";
						}
						else
						{
							strResult +="<option value='"+url+"&currentPage="+i.ToString()+"'>"+i.ToString()+"</option>";
						}
					}
					strResult +="</select>";
					return strResult;
				}
			}
			return "";
		}

		/// <summary>
		/// Same layout as BBSPageProcess, but each link is url + "/" + N, so "/news/list" becomes
		/// "/news/list/3", and no dropdown is ever emitted. A currentPage below 1 is raised to 1
		/// first, so the highlight and the previous/next links start from page 1.
		/// </summary>
		public static string NewPageProcess(string url,int currentPage,int allPage) 
		{
			if(currentPage<1)
            {
                currentPage=1;
            }
			if(allPage==1) 
			{
				return "<font color='#565656'>第</font><font color='#c83d65'>1</font><font color='#565656'>页</font>";
			}
				if (allPage>1&&allPage<=5)
				{
					string strResult = "<font color='#565656'>第</font>&nbsp;";
					for(int i=1;i<=allPage;i++) 
					{
						if(i==currentPage) 
						{
							strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
						}
						else
						{
							strResult+="<a href='"+url+"/"+i.ToString()+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
						}

					}
					strResult+="<font color='565656'>页</font>&nbsp;";
					if(1==currentPage)
					{
						strResult+="<a href='"+url+"/2'><font color='#565656'>下一页</font></a>";
					}
					else if(currentPage==allPage)
					{
						strResult+="<a href='"+url+"/"+(allPage-1).ToString()+"'><font color='#565656'>上一页</font></a>";
					}
					else
					{
						strResult+="<a href='"+url+"/"+(currentPage-1).ToString()+"'><font color='#565656'>上一页</font></a>&nbsp;";
						strResult+="<a href='"+url+"/"+(currentPage+1).ToString()+"'><font color='#565656'>下一页</font></a>";
					}
					return strResult;
				}
				else if(allPage>5)
				{
					// In this method the pager ends right after the previous/next links, with no
					// trailing spacing or dropdown.
					if(currentPage-3<=0) 
					{
						string strResult = "<font color='#565656'>第</font>&nbsp;";
						for(int i=1;i<=5;i++) 
						{
							if(i==currentPage) 
							{
								strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
							}
							else
							{
								strResult+="<a href='"+url+"/"+i.ToString()+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
							}
						}
						if(allPage>6) 
						{
							strResult+= " … ";
						}
						strResult+="<a href='"+url+"/"+allPage.ToString()+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
						strResult+="<font color='565656'>页</font>&nbsp;";
						if(1==currentPage)
						{
							strResult+="<a href='"+url+"/2'><font color='#565656'>下一页</font></a>";
						}
						else
						{
							strResult+="<a href='"+url+"/"+(currentPage-1).ToString()+"'><font color='#565656'> 上一页</font></a>&nbsp;";
							strResult+="<a href='"+url+"/"+(currentPage+1).ToString()+"'><font color='#565656'>下一页</font></a>";
						}
						return strResult;
					}
					else 
					{
						// startNum stays at least 2 here: it is either currentPage-2 with
						// currentPage at least 4, or allPage-4 with allPage at least 6 after the
						// shift.
						int endNum	= 	currentPage+2;
						int startNum= 	currentPage-2;
						if(allPage<endNum)
						{
							startNum = startNum-(endNum-allPage);
							endNum = allPage;
						}
						string strResult = "<font color='#565656'>第</font>&nbsp;";
						for(int i=startNum;i<=endNum;i++) 
						{
							if(i==currentPage) 
							{
								strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
							}
							else
							{
								strResult+="<a href='"+url+"/"+i.ToString()+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
							}
						}
						if(allPage>endNum+1) 
						{
							strResult+= " … ";
						}
						if(allPage>endNum) 
						{
							strResult+="<a href='"+url+"/"+allPage.ToString()+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
						}
						strResult+="<font color='565656'>页</font>&nbsp;";
						if(currentPage==allPage)
						{
							strResult+="<a href='"+url+"/"+(allPage-1).ToString()+"'><font color='#565656'> 上一页</font></a>";
						}
						else
						{
							strResult+="<a href='"+url+"/"+(currentPage-1).ToString()+"'><font color='#565656'> 上一页</font></a>&nbsp;";
							strResult+="<a href='"+url+"/"+(currentPage+1).ToString()+"'><font color='#565656'>下一页</font></a>";
						}
						return strResult;
					}
				}
			// Reached only when allPage is zero or negative.
			return "";
		}

		/// <summary>
		/// url is a template in which every "[page]" marker is replaced by the page number, so
		/// "/list_[page].htm" gives "/list_3.htm" for page 3. A template without the marker sends
		/// every link to the same address. Layout, clamping and dropdown otherwise match the other
		/// methods.
		/// </summary>
		public static string NewPageProcess2(string url,int currentPage,int allPage) 
		{
			if(currentPage<1)
            {
                currentPage=1;
            }
			if(allPage==1) 
			{
				return "<font color='#565656'>第</font><font color='#c83d65'>1</font><font color='#565656'>页</font>";
			}
			else if (allPage>1&&allPage<=5)
			{
				string strResult = "<font color='#565656'>第</font>&nbsp;";
				for(int i=1;i<=allPage;i++) 
				{
					if(i==currentPage) 
					{
						strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
					}
					else
					{
						strResult+="<a href='"+url.Replace("[page]",i.ToString())+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
					}

				}
				strResult+="<font color='565656'>页</font>&nbsp;";
				if(1==currentPage)
				{
					// Both next-link forms substitute the literal "2", because from page 1 the
					// next page is always page 2.
					strResult+="<a href='"+url.Replace("[page]","2")+"'><font color='#565656'>下一页</font></a>";
				}
				else if(currentPage==allPage)
				{
					strResult+="<a href='"+url.Replace("[page]",(allPage-1).ToString())+"'><font color='#565656'>上一页</font></a>";
				}
				else
				{
					strResult+="<a href='"+url.Replace("[page]",(currentPage-1).ToString())+"'><font color='#565656'>上一页</font></a>&nbsp;";
					strResult+="<a href='"+url.Replace("[page]",(currentPage+1).ToString())+"'><font color='#565656'>下一页</font></a>";
				}
				return strResult;
			}
			else if(allPage>5)
			{
				if(currentPage-3<=0) 
				{
					string strResult = "<font color='#565656'>第</font>&nbsp;";
					for(int i=1;i<=5;i++) 
					{
						if(i==currentPage) 
						{
							strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
						}
						else
						{
							strResult+="<a href='"+url.Replace("[page]",i.ToString())+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
						}
					}
					if(allPage>6) 
					{
						strResult+= " … ";
					}
					strResult+="<a href='"+url.Replace("[page]",allPage.ToString())+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
					strResult+="<font color='565656'>页</font>&nbsp;";
					if(1==currentPage)
					{
						strResult+="<a href='"+url.Replace("[page]","2")+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}
					else
					{
						strResult+="<a href='"+url.Replace("[page]",(currentPage-1).ToString())+"'><font color='#565656'> 上一页</font></a>&nbsp;";
						strResult+="<a href='"+url.Replace("[page]",(currentPage+1).ToString())+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}

					strResult +="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
					strResult+="<select onchange='javascript:window.location.href=this.value;'>";
					for(int i=1;i<=allPage;i++) 
					{
						if(i==currentPage) 
						{
							strResult +="<option value='"+url.Replace("[page]",i.ToString())+"' selected>"+i.ToString()+"</option>";
						}
						else
						{
							strResult +="<option value='"+url.Replace("[page]",i.ToString())+"'>"+i.ToString()+"</option>";
						}
					}
					strResult +="</select>";
					return strResult;
				}
				else 
				{
					int endNum	= 	currentPage+2;
					int startNum= 	currentPage-2;
					if(allPage<endNum)
					{
						startNum = startNum-(endNum-allPage);
						endNum = allPage;
					}
					string strResult = "<font color='#565656'>第</font>&nbsp;";
					for(int i=startNum;i<=endNum;i++) 
					{
						if(i==currentPage) 
						{
							strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
						}
						else
						{
							strResult+="<a href='"+url.Replace("[page]",i.ToString())+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
						}
					}
					if(allPage>endNum+1) 
					{
						strResult+= " … ";
					}
					if(allPage>endNum) 
					{
						strResult+="<a href='"+url.Replace("[page]",allPage.ToString())+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
					}
					strResult+="<font color='565656'>页</font>&nbsp;";
					if(currentPage==allPage)
					{
						strResult+="<a href='"+url.Replace("[page]",(allPage-1).ToString())+"'><font color='#565656'> 上一页</font></a>";
					}
					else
					{
						strResult+="<a href='"+url.Replace("[page]",(currentPage-1).ToString())+"'><font color='#565656'> 上一页</font></a>&nbsp;";
						strResult+="<a href='"+url.Replace("[page]",(currentPage+1).ToString())+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}
				
					strResult +="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
					// Unlike the dropdown in the first-pages branch, this one carries a fixed 23px
					// height.
					strResult+="<select onchange='javascript:window.location.href=this.value;' style='height:23px;'>";
					for(int i=1;i<=allPage;i++) 
					{
						if(i==currentPage) 
						{
							strResult +="<option value='"+url.Replace("[page]",i.ToString())+"' selected>"+i.ToString()+"</option>";
						}
						else
						{
							strResult +="<option value='"+url.Replace("[page]",i.ToString())+"'>"+i.ToString()+"</option>";
						}
					}
					strResult +="</select>";
					return strResult;
				}
			}
			return "";
		}

		/// <summary>
		/// Forms each link as NewPageProcess2 does, then passes the substituted url through
		/// StaticManager.GetStaticUrl, so every href and option value is that call's result rather
		/// than the template output.
		/// </summary>
		public static string NewPageProcess3(string url,int currentPage,int allPage) 
		{
			if(currentPage<1)
            {
                currentPage=1;
            }
			if(allPage==1) 
			{
				return "<font color='#565656'>第</font><font color='#c83d65'>1</font><font color='#565656'>页</font>";
			}
			else if (allPage>1&&allPage<=5)
			{
				string strResult = "<font color='#565656'>第</font>&nbsp;";
				for(int i=1;i<=allPage;i++) 
				{
					if(i==currentPage) 
					{
						strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
					}
					else
					{
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",i.ToString()))+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
					}

				}
				strResult+="<font color='565656'>页</font>&nbsp;";
				if(1==currentPage)
				{
					strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]","2"))+"'><font color='#565656'>下一页</font></a>";
				}
				else if(currentPage==allPage)
				{
					strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(allPage-1).ToString()))+"'><font color='#565656'>上一页</font></a>";
				}
				else
				{
					strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(currentPage-1).ToString()))+"'><font color='#565656'>上一页</font></a>&nbsp;";
					strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(currentPage+1).ToString()))+"'><font color='#565656'>下一页</font></a>";

				}
				return strResult;
			}
			else if(allPage>5)
			{
				if(currentPage-3<=0) 
				{
					string strResult = "<font color='#565656'>第</font>&nbsp;";
					for(int i=1;i<=5;i++) 
					{
						if(i==currentPage) 
						{
							strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
						}
						else
						{
							strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",i.ToString()))+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
						}
					}
					if(allPage>6) 
					{
						strResult+= " … ";
					}
					strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",allPage.ToString()))+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
					strResult+="<font color='565656'>页</font>&nbsp;";
					if(1==currentPage)
					{
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]","2"))+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}
					else
					{
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(currentPage-1).ToString()))+"'><font color='#565656'> 上一页</font></a>&nbsp;";
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(currentPage+1).ToString()))+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}

					strResult +="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
					strResult+="<select onchange='javascript:window.location.href=this.value;'>";
					// The dropdown calls StaticManager.GetStaticUrl once for each of the allPage
					// pages, on top of the calls for the visible links.
					for(int i=1;i<=allPage;i++) 
					{
						if(i==currentPage) 
						{
							strResult +="<option value='"+StaticManager.GetStaticUrl(url.Replace("[page]",i.ToString()))+"' selected>"+i.ToString()+"</option>";
						}
						else
						{
							strResult +="<option value='"+StaticManager.GetStaticUrl(url.Replace("[page]",i.ToString()))+"'>"+i.ToString()+"</option>";
						}
					}
					strResult +="</select>";
					return strResult;
				}
				else 
				{
					int endNum	= 	currentPage+2;
					int startNum= 	currentPage-2;
					if(allPage<endNum)
					{
						startNum = startNum-(endNum-allPage);
						endNum = allPage;
					}
					string strResult = "<font color='#565656'>第</font>&nbsp;";
					for(int i=startNum;i<=endNum;i++) 
					{
						if(i==currentPage) 
						{
							strResult+="<font color='#C83D65'>"+i.ToString()+"</font>&nbsp;";
						}
						else
						{
							strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",i.ToString()))+"'><font color='565656'>"+i.ToString()+"</font></a>&nbsp;";
						}
					}
					if(allPage>endNum+1) 
					{
						strResult+= " … ";
					}
					if(allPage>endNum) 
					{
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",allPage.ToString()))+"'><font color='#565656'>"+allPage.ToString()+"</font></a>&nbsp;";
					}
					strResult+="<font color='565656'>页</font>&nbsp;";
					if(currentPage==allPage)
					{
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(allPage-1).ToString()))+"'><font color='#565656'> 上一页</font></a>";
					}
					else
					{
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(currentPage-1).ToString()))+"'><font color='#565656'> 上一页</font></a>&nbsp;";
						strResult+="<a href='"+StaticManager.GetStaticUrl(url.Replace("[page]",(currentPage+1).ToString()))+"'><font color='#565656'>下一页</font></a>&nbsp;";
					}
				
					strResult +="&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;";
					strResult+="<select onchange='javascript:window.location.href=this.value;' style='height:23px;'>";
					for(int i=1;i<=allPage;i++) 
					{
						if(i==currentPage) 
						{
							strResult +="<option value='"+StaticManager.GetStaticUrl(url.Replace("[page]",i.ToString()))+"' selected>"+i.ToString()+"</option>";
						}
						else
						{
							strResult +="<option value='"+StaticManager.GetStaticUrl(url.Replace("[page]",i.ToString()))+"'>"+i.ToString()+"</option>";
						}
					}
					strResult +="</select>";
					return strResult;
				}
			}
			// Reached only when allPage is zero or negative.
			return "";
		}
		#endregion
	}
}
