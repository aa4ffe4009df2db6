<%@ WebHandler Language="C#" Class="TallaTor.Pages.UpIamgeHandler" %>
